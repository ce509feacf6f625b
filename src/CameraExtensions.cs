/*
 * Tests whether a world point falls inside the camera's viewport and lies more than one unit in
 * front of it.
 */
using UnityEngine;

namespace IOGame
{
	public static class CameraExtensions
	{
		public static bool Sees(this Camera camera, Vector3 point)
		{
			Vector3 viewportPoint = camera.WorldToViewportPoint(point);
			return viewportPoint.z > 1f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
		}
	}
}
