/*
 * Deactivates its game object when Photon is not in offline mode.
 */
using UnityEngine;

namespace IOGame
{
	public class DeactiveInMultiplayer : MonoBehaviour
	{
		private void Awake()
		{
			if (!PhotonNetwork.offlineMode)
			{
				base.gameObject.SetActive(value: false);
			}
		}
	}
}
