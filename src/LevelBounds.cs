/*
 * Keeps positions inside the level's horizontal area, which the box collider defines.
 * EncapsulateLevel, run from the context menu, sizes the box around every renderer in the scene.
 * Awake copies the box's x and z extents into the Min/Max fields and disables the collider. Clamp
 * then limits x and z to those fields, leaving y untouched.
 */
using System;
using UnityEngine;

namespace IOGame
{
	public class LevelBounds : MonoBehaviour
	{
		public float MinX;

		public float MaxX;

		public float MinZ;

		public float MaxZ;

		[ContextMenu("EncapsulateLevel")]
		public void EncapsulateLevel()
		{
			Renderer[] renderers = UnityEngine.Object.FindObjectsOfType<Renderer>();
			// A default Bounds is centred on the origin with zero size, so the box always includes
			// the origin too.
			Bounds bounds = default(Bounds);
			foreach (Renderer renderer in renderers)
			{
				bounds.Encapsulate(renderer.bounds);
			}
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			boxCollider.center = bounds.center;
			boxCollider.size = bounds.size;
		}

		private void Awake()
		{
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			Bounds bounds = boxCollider.bounds;
			MinX = bounds.min.x;
			MaxX = bounds.max.x;
			MinZ = bounds.min.z;
			MaxZ = bounds.max.z;
			boxCollider.enabled = false;
		}

		public Vector3 Clamp(Vector3 position)
		{
			position.x = Mathf.Clamp(position.x, MinX, MaxX);
			position.z = Mathf.Clamp(position.z, MinZ, MaxZ);
			return position;
		}
	}
}
