/*
 * Turns a drag on a UI rectangle into a virtual joystick. Only the pointer that pressed down is
 * followed; each drag converts its offset from the press point into horizontal and vertical values
 * from -1 to 1, and releasing that pointer sets both back to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IOGame
{
    public class TouchControls : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        float m_SqrRadius;
        float m_HorizontalAxis;
        float m_VerticalAxis;
        int m_PointerId = int.MinValue;

        float m_Radius;
        RectTransform m_RectTransform;

        bool m_Dragging;

        Vector2 m_TouchPosition;

        void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();

            // The joystick reach is a fifth of the rect's width. Its square is kept so that drag
            // lengths can be compared without a square root.
            m_Radius = m_RectTransform.rect.width / 5;
            m_SqrRadius = m_Radius * m_Radius;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_PointerId = eventData.pointerId;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_PointerId != eventData.pointerId)
                return;

            m_HorizontalAxis = 0;
            m_VerticalAxis = 0;

            m_PointerId = int.MinValue;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_PointerId != eventData.pointerId)
                return;

            var delta = m_RectTransform.InverseTransformVector(eventData.position - eventData.pressPosition);

            // A longer offset is cut back to the reach. For example, with radius 40 a drag of (80,
            // 0) becomes (40, 0), which gives Horizontal 1.
            if (delta.sqrMagnitude > m_SqrRadius)
                delta = delta.normalized * m_Radius;

            m_HorizontalAxis = delta.x / m_Radius;
            m_VerticalAxis = delta.y / m_Radius;
        }

        public float Horizontal => m_HorizontalAxis;

        public float Vertical => m_VerticalAxis;
    }
}
