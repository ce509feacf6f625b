using System;
using UnityEngine;

namespace IOGame
{
	/// <summary>
	/// Reads the level rectangle from a BoxCollider and clamps positions to it on X and Z.
	/// </summary>
	public class LevelBounds : MonoBehaviour
	{
		public float MinX;

		public float MaxX;

		public float MinZ;

		public float MaxZ;

		[ContextMenu("EncapsulateLevel")]
		public void EncapsulateLevel()
		{
			Renderer[] array = UnityEngine.Object.FindObjectsOfType<Renderer>();
			// Starts at the origin, so the box always includes (0,0,0).
			Bounds bounds = default(Bounds);
			Renderer[] array2 = array;
			foreach (Renderer renderer in array2)
			{
				bounds.Encapsulate(renderer.bounds);
			}
			BoxCollider component = GetComponent<BoxCollider>();
			component.center = bounds.center;
			component.size = bounds.size;
		}

		private void Awake()
		{
			BoxCollider component = GetComponent<BoxCollider>();
			Bounds bounds = component.bounds;
			MinX = bounds.min.x;
			MaxX = bounds.max.x;
			MinZ = bounds.min.z;
			MaxZ = bounds.max.z;
			// The collider only stores the size and is turned off so it does not collide.
			component.enabled = false;
		}

		public Vector3 Clamp(Vector3 position)
		{
			position.x = Mathf.Clamp(position.x, MinX, MaxX);
			position.z = Mathf.Clamp(position.z, MinZ, MaxZ);
			return position;
		}
	}
}
