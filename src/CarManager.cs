/*
 * Spawns traffic on every non-human path in step with the network clock. Start waits for the clock
 * and, online, for the room to close. The master client then broadcasts a start time five seconds
 * ahead. Each client seeds Unity's random generator with the hash of the room name and precomputes
 * 1000 car and path choices, so clients with the same hash spawn the same sequence, one car per
 * second of network time. Once Disabled is set the loop ends and cars still enabled are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

namespace IOGame
{
	public class CarManager : Photon.MonoBehaviour
	{
		public Car[] CarPrefabs;

		public static bool Disabled;

		private double m_NextSpawnTime;

		private int m_Idx;

		private Path[] m_Paths;

		private List<int> m_RandomPathsIndexes = new List<int>();

		private List<int> m_RandomCarIndexes = new List<int>();

		private void Awake()
		{
			m_Paths = UnityEngine.Object.FindObjectsOfType<Path>().Where((Path i) => !i.IsHumanPath).ToArray<Path>();
		}

		private IEnumerator Start()
		{
			while (PhotonNetwork.time == 0.0)
			{
				yield return null;
			}
			if (!PhotonNetwork.offlineMode)
			{
				while (PhotonNetwork.room == null || PhotonNetwork.room.IsOpen)
				{
					yield return null;
				}
			}
			while (m_NextSpawnTime == 0.0)
			{
				if (PhotonNetwork.isMasterClient)
				{
					// Sent every frame until the RPC arrives and sets m_NextSpawnTime, so each
					// client waits here until then.
					photonView.RPC("RpcStart", PhotonTargets.All, PhotonNetwork.time + 5.0);
				}
				yield return null;
			}
			UnityEngine.Random.InitState(PhotonNetwork.room.Name.GetHashCode());
			for (int j = 0; j < 1000; j++)
			{
				m_RandomCarIndexes.Add(UnityEngine.Random.Range(0, CarPrefabs.Length));
				m_RandomPathsIndexes.Add(UnityEngine.Random.Range(0, m_Paths.Length));
			}
			while (!Disabled)
			{
				while (PhotonNetwork.time < m_NextSpawnTime)
				{
					yield return null;
				}
				m_NextSpawnTime = PhotonNetwork.time + 1.0;
				Path path = m_Paths[m_RandomPathsIndexes[m_Idx]];
				UnityEngine.Object.Instantiate(CarPrefabs[m_RandomCarIndexes[m_Idx]]).FollowPath(path);
				// After 1000 spawns the choices repeat from the start.
				m_Idx = (m_Idx + 1) % 1000;
			}
			foreach (Car car in UnityEngine.Object.FindObjectsOfType<Car>())
			{
				if (car.enabled)
				{
					UnityEngine.Object.Destroy(car.gameObject);
				}
			}
		}

		[PunRPC]
		private void RpcStart(double startTime)
		{
			m_NextSpawnTime = startTime;
		}
	}
}
