/*
 * Loads SceneName when the button on the same object is clicked; the listener is attached only
 * while the component is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace IOGame
{
	public class LoadSceneButton : MonoBehaviour
	{
		public string SceneName;

		private void OnEnable()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		private void OnDisable()
		{
			GetComponent<Button>().onClick.RemoveListener(OnClick);
		}

		private void OnClick()
		{
			SceneManager.LoadScene(SceneName);
		}
	}
}
