/*
 * Menu handlers that set Photon to offline or online mode, then load the Loader scene.
 */
using UnityEngine;

namespace IOGame
{
	public class GameStarter : MonoBehaviour
	{
		public void StartSingleplayer()
		{
			PhotonNetwork.offlineMode = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Loader");
		}

		public void StartMultiplayer()
		{
			PhotonNetwork.offlineMode = false;
			UnityEngine.SceneManagement.SceneManager.LoadScene("Loader");
		}
	}
}
