using UnityEngine;

namespace IOGame
{
	public static class CameraExtensions
	{
		/// <summary>
		/// True only when the point is in the viewport and more than one unit in front of the
		/// camera.
		/// </summary>
		public static bool Sees(this Camera camera, Vector3 point)
		{
			Vector3 vector = camera.WorldToViewportPoint(point);
			return vector.z > 1f && vector.x >= 0f && vector.x <= 1f && vector.y >= 0f && vector.y <= 1f;
		}
	}
}
