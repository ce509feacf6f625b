/*
 * Pools screen-space name labels that follow world targets. Each plate adds itself to a shared
 * static list on Start and hides. Create reuses the plate already bound to a target, or else the
 * first free one, then binds and shows it. Every LateUpdate converts the target's world position
 * to viewport space, pins off-screen or behind-camera targets to the screen edge, and scales the
 * result to the canvas size. A plate whose target is destroyed hides itself and, having no target,
 * is free again for Create.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    /// <summary>
    /// A high execution order makes this LateUpdate run after those of scripts with lower order, so
    /// it reads target positions already moved this frame.
    /// </summary>
    [DefaultExecutionOrder(9000)]
    public class NamePlate : MonoBehaviour
    {
        public Vector3 Offset;

        private RectTransform m_Rect;
        private RectTransform m_CanvasRect;
        private Text m_Text;
        private Camera m_Camera;
        private Transform m_Target;

        /// <summary>
        /// Shared pool of every started plate, from which Create picks; plates leave it only when
        /// destroyed.
        /// </summary>
        private static readonly List<NamePlate> s_AllPlates = new List<NamePlate>();

        private void Start()
        {
            m_Rect = GetComponent<RectTransform>();
            transform.SetAsFirstSibling();
            m_CanvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            m_Text = GetComponentInChildren<Text>();
            s_AllPlates.Add(this);
            // Plates start hidden and unbound; Create activates one through SetTarget.
            gameObject.SetActive(false);
        }

        public void OnDestroy()
        {
            s_AllPlates.Remove(this);
        }

        /// <summary>
        /// A plate already bound to the target wins, so calling again for the same target updates
        /// its text and color instead of taking a second plate; when every plate is bound
        /// elsewhere, the call does nothing.
        /// </summary>
        public static void Create(Transform target, string text, Color color)
        {
            NamePlate plateToUse = null;
            NamePlate emptyPlate = null;
            foreach (NamePlate namePlate in s_AllPlates)
            {
                if (emptyPlate == null && !namePlate.HasTarget)
                {
                    emptyPlate = namePlate;
                }

                if (namePlate.m_Target == target)
                {
                    plateToUse = namePlate;
                    break;
                }
            }

            if (plateToUse == null)
            {
                plateToUse = emptyPlate;
            }

            if (plateToUse == null)
            {
                return;
            }

            plateToUse.SetTarget(target, text, color);
        }

        private bool HasTarget
        {
            get { return m_Target != null; }
        }

        private void SetTarget(Transform target, string text, Color color)
        {
            m_Target = target;
            m_Text.text = text;
            m_Text.color = color;
            gameObject.SetActive(true);
        }

        private void LateUpdate()
        {
            // Unity's null check is also true for a destroyed target, and this is how a plate is
            // released once its target disappears.
            if (m_Target == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (m_Camera == null)
            {
                m_Camera = Camera.main;
            }

            Vector3 pos = m_Camera.WorldToViewportPoint(m_Target.position + Offset);
            // For points behind the camera the viewport coordinates come out mirrored, so flipping
            // them around the centre puts the label on the target's real side.
            if (pos.z < 0)
            {
                pos = Vector3.one - pos;
            }

            if (pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1)
            {
                // Clamps to the screen border along the ray from the centre: for pos (2, 1) the
                // direction is (3, 1), the largest axis is 3, and dividing by 6 then adding 0.5
                // gives (1, 0.667) on the right edge.
                Vector2 directionToObject = new Vector2(pos.x - 0.5f, pos.y - 0.5f) * 2;
                float largestAxis = Mathf.Max(Mathf.Abs(directionToObject.x), Mathf.Abs(directionToObject.y));
                pos = directionToObject / (largestAxis * 2) + new Vector2(0.5f, 0.5f);
            }

            // Viewport 0..1 is scaled by the canvas size to give the anchored position.
            float x = pos.x * m_CanvasRect.sizeDelta.x;
            float y = pos.y * m_CanvasRect.sizeDelta.y;
            m_Rect.anchoredPosition = new Vector2(x, y);

        }
    }
}
