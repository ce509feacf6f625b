/*
 * Asset with a total object count and a table of per-level values: objects needed to level up,
 * size and camera settings.
 */
using System;
using UnityEngine;

namespace IOGame
{
	[CreateAssetMenu]
	public class Levels : ScriptableObject
	{
		[Serializable]
		public struct LevelInfo
		{
			public int ObjectsToLevelUp;

			public float Radius;

			public float Height;

			public float CameraFOV;

			public Vector3 CameraOffset;

			public float CameraAngle;
		}

		public int TotalObjecCount;

		public LevelInfo[] Data;
	}
}
