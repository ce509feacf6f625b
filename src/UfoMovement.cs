/*
 * Moves the locally owned saucer from the touch joystick each frame while its AI is off. It keeps
 * the saucer inside the level bounds and places the main camera at CameraOffset from it.
 */
using UnityEngine;

namespace IOGame
{
    public class UfoMovement : Photon.MonoBehaviour
    {
        public const float Speed = 7;

        public static bool Disabled;

        public Vector3 CameraOffset { get; set; }

        LevelBounds m_Bounds;
        TouchControls m_Controls;
        UfoAI m_AI;

        Camera m_Camera;

        void Awake()
        {
            m_Camera = Camera.main;
            m_AI = GetComponent<UfoAI>();
            m_Bounds = FindObjectOfType<LevelBounds>();
            m_Controls = FindObjectOfType<TouchControls>();
        }

        public void UpdateCameraPosition()
        {
            m_Camera.transform.position = transform.position + CameraOffset;
        }

        void Update()
        {
            if (Disabled)
                return;

            if (!photonView.isMine || m_AI.enabled)
                return;

            // Both axes are doubled, so a full deflection moves the saucer at 2 × 7 = 14 units per
            // second.
            var verticalAxis = m_Controls.Vertical * 2;
            var horizontalAxis = m_Controls.Horizontal * 2;

            var movement = Speed * Time.deltaTime * new Vector3(horizontalAxis, 0, verticalAxis);

            transform.Translate(movement, Space.World);
            // Clamping after the move keeps the saucer inside the level even when a step would
            // cross the edge.
            transform.position = m_Bounds.Clamp(transform.position);

            UpdateCameraPosition();
        }
    }
}
