/*
 * Moves a pedestrian back and forth along its assigned path, reversing at each end. It plays its
 * scream at random 30 to 50 second intervals. Start places it at the first waypoint facing the
 * second, then disables the component until GameManager reports the match started. The coroutine
 * keeps polling while the component is disabled. DestroyAll removes every pedestrian when the
 * match ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IOGame
{
	public class Human : MonoBehaviour
	{
		/// <summary>
		/// Set by HumanManager right after instantiation; needs at least two waypoints.
		/// </summary>
		public Path Path;

		private AudioSource m_AudioSource;

		private float m_NextScreamTime;

		public float Speed = 1f;

		/// <summary>
		/// +1 walks toward higher waypoint indexes, -1 back toward lower ones.
		/// </summary>
		private int m_Delta = 1;

		private Quaternion m_TargetRotation;

		private Vector3 m_TargetPosition;

		private Vector3 m_Direction;

		private float m_LastSqrDist = float.MaxValue;

		private Transform[] m_Waypoints;

		private int m_CurrentWaypointIdx;

		private IEnumerator Start()
		{
			m_CurrentWaypointIdx = 1;
			m_NextScreamTime = UnityEngine.Time.time + UnityEngine.Random.Range(30f, 50f);
			m_AudioSource = GetComponent<AudioSource>();
			GetComponent<Animation>().Play("Run");
			m_Waypoints = Path.Waypoints;
			base.transform.position = m_Waypoints[0].position;
			base.transform.rotation = Quaternion.LookRotation(m_Waypoints[1].position - m_Waypoints[0].position);
			m_TargetPosition = m_Waypoints[1].position;
			m_Direction = (m_TargetPosition - m_Waypoints[0].position).normalized;
			// The extra -90 degree pitch is applied to every look rotation of the model.
			m_TargetRotation = Quaternion.LookRotation(m_Direction) * Quaternion.Euler(-90f, 0f, 0f);
			base.enabled = false;
			while (!GameManager.GameStarted)
			{
				yield return null;
			}
			base.enabled = true;
		}

		private void Update()
		{
			if (UnityEngine.Time.time >= m_NextScreamTime)
			{
				m_AudioSource.Play();
				m_NextScreamTime = UnityEngine.Time.time + UnityEngine.Random.Range(30f, 50f);
			}
			base.transform.position += m_Direction * Speed * UnityEngine.Time.deltaTime;
			base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, m_TargetRotation, UnityEngine.Time.deltaTime * 360f);
			float sqrDist = Vector3.SqrMagnitude(base.transform.position - m_TargetPosition);
			// A waypoint counts as passed when the distance to it starts to grow, so no arrival
			// tolerance is needed.
			bool passedWaypoint = sqrDist > m_LastSqrDist;
			m_LastSqrDist = sqrDist;
			if (!passedWaypoint)
			{
				return;
			}
			m_CurrentWaypointIdx += m_Delta;
			// At either end the direction flips and the index steps back into range. With 4
			// waypoints, 3+1=4 becomes 4-2=2; at the start, -1 becomes -1+2=1.
			if (m_CurrentWaypointIdx == -1 || m_CurrentWaypointIdx == m_Waypoints.Length)
			{
				m_Delta *= -1;
				m_CurrentWaypointIdx += m_Delta * 2;
			}
			m_TargetPosition = m_Waypoints[m_CurrentWaypointIdx].position;
			// Reset to the new target's distance so the next frame compares against it, not
			// against the old waypoint.
			m_LastSqrDist = Vector3.SqrMagnitude(base.transform.position - m_TargetPosition);
			m_Direction = (m_TargetPosition - base.transform.position).normalized;
			m_TargetRotation = Quaternion.LookRotation(m_Direction) * Quaternion.Euler(-90f, 0f, 0f);
		}

		public static void DestroyAll()
		{
			foreach (Human human in UnityEngine.Object.FindObjectsOfType<Human>())
			{
				UnityEngine.Object.Destroy(human.gameObject);
			}
		}
	}
}
