/*
 * Deactivates its game object when Photon is in offline mode.
 */
using UnityEngine;

namespace IOGame
{
	public class DeactiveInSingleplayer : Photon.MonoBehaviour
	{
		private void Awake()
		{
			if (PhotonNetwork.offlineMode)
			{
				base.gameObject.SetActive(value: false);
			}
		}
	}
}
