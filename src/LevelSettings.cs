/*
 * Asset holding a list of scene names, created from the asset menu.
 */
using System;
using UnityEngine;

namespace IOGame
{
	[CreateAssetMenu]
	public class LevelSettings : ScriptableObject
	{
		public String[] SceneNames;
	}
}
