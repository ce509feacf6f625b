/*
 * Gives subclasses a photonView property that looks up the object's PhotonView on first use and
 * caches it for later calls.
 */
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (this.pvCache == null)
                    this.pvCache = PhotonView.Get(this);

                return this.pvCache;
            }
        }
    }
}
