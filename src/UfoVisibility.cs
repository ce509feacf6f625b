/*
 * Keeps the local player's saucer in view. Each frame a line from the camera centre to the point
 * under the saucer is tested against pickable objects, and a building it hits gets the transparent
 * material. The building's original material is remembered, and once nothing blocks the line,
 * every remembered material is restored and the record is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IOGame
{
    public class UfoVisibility : Photon.MonoBehaviour
    {
        public Material TransparentMaterial;

        int m_LayerMask;
        readonly Dictionary<Renderer, Material> m_PreviousMaterials = new Dictionary<Renderer, Material>();
        UfoAI m_AI;

        Camera m_Camera;

        void Awake()
        {
            m_Camera = Camera.main;
            m_AI = GetComponent<UfoAI>();

            m_LayerMask = 1 << LayerMask.NameToLayer("PickableObjects");
        }

        void LateUpdate()
        {
            if (!photonView.isMine || m_AI.enabled)
                return;

            var origin = m_Camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
            var target = transform.position;
            target.y = 0;

            Debug.DrawLine(origin, target, Color.red);

            if (Physics.Linecast(origin, target, out var hit, m_LayerMask) && hit.collider.CompareTag("Building"))
            {
                var renderer = hit.collider.gameObject.GetComponentInChildren<Renderer>();

                // The original is stored only when the material is not already transparent, so a
                // building hit again is not recorded with the transparent material.
                if (renderer.sharedMaterial != TransparentMaterial)
                    m_PreviousMaterials[renderer] = renderer.sharedMaterial;

                renderer.sharedMaterial = TransparentMaterial;

                return;
            }

            if (m_PreviousMaterials.Count > 0)
            {
                foreach (var kvp in m_PreviousMaterials)
                {
                    // Renderers destroyed since their material was swapped are skipped.
                    if (kvp.Key == null)
                        continue;

                    kvp.Key.sharedMaterial = kvp.Value;
                }

                m_PreviousMaterials.Clear();
            }
        }
    }
}
