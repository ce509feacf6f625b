/*
 * Handles a saucer's death. Kill works once per object: it hides the renderers at once and
 * broadcasts RpcKill. RpcKill plays the explosion sound on every client and, on the owner, shows
 * the message and destroys the object over the network. OnDestroy then spawns the explosion effect
 * at ground level, unless the application is quitting, the static flag is set, or the saucer was
 * never killed.
 */
using UnityEngine;

namespace IOGame
{
    public class UfoDeathHandler : Photon.MonoBehaviour
    {
        public GameObject ExplosionEffectPrefab;
        public AudioClip ExplosionSound;

        public static bool Disabled;

        bool m_IsQuitting;
        bool m_Killed;

        void Update()
        {
        }

        public bool Kill(string killer)
        {
            // Repeat calls return false, so only the first call reports a kill.
            if (m_Killed)
                return false;

            m_Killed = true;

            photonView.RPC("RpcKill", PhotonTargets.All, killer);

            // Disable mesh so that it doesn't visibly die with delay
            var renderers = GetComponentsInChildren<Renderer>();

            foreach (var r in renderers)
                r.enabled = false;

            return true;
        }

        [PunRPC]
        void RpcKill(string killer)
        {
            m_Killed = true;

            AudioSource.PlayClipAtPoint(ExplosionSound, transform.position);

            if (photonView.isMine)
            {
                if (!GetComponent<UfoAI>().enabled)
                {
                    MessageUI.ShowText($"YOU WERE KILLED BY {killer}", 3);
                }

                PhotonNetwork.Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            if (m_IsQuitting)
                return;

            if (Disabled)
                return;

            if (!m_Killed)
                return;

            var origin = transform.position;
            origin.y = 0;

            Instantiate(ExplosionEffectPrefab, origin, Quaternion.identity);
        }

        void OnApplicationQuit() => m_IsQuitting = true;
    }
}
