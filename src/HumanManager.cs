/*
 * Once the match has started, puts one randomly chosen pedestrian prefab on each path marked as a
 * human path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IOGame
{
	public class HumanManager : MonoBehaviour
	{
		public Human[] HumanPrefabs;

		private IEnumerator Start()
		{
			while (!GameManager.GameStarted)
			{
				yield return null;
			}
			Path[] humanPaths = UnityEngine.Object.FindObjectsOfType<Path>().Where((Path i) => i.IsHumanPath).ToArray();
			foreach (Path path in humanPaths)
			{
				UnityEngine.Object.Instantiate(HumanPrefabs[UnityEngine.Random.Range(0, HumanPrefabs.Length)]).Path = path;
			}
		}
	}
}
