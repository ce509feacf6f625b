/*
 * Drives a spawned car along a path's waypoints from the first to the last, then removes it.
 * FollowPath places and enables the car. Update then speeds up, brakes near waypoints and behind
 * other cars found by a forward raycast, steers toward the current leg's direction and moves on to
 * the next waypoint on arrival. Hiding and destruction are deferred flags. Near the route's end
 * the renderers are switched off once the car is off screen. At the last waypoint the car is
 * destroyed, with an explosion only if it might still be seen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ExitGames.Client.Photon;

namespace IOGame
{
	public class Car : MonoBehaviour
	{
		/// <summary>
		/// Shared by every car; Awake fills it once with the bit mask of the PickableObjects layer
		/// used by the forward raycast.
		/// </summary>
		private static int s_CarLayerMask;

		private static GameObject s_CarExplosionPrefab;

		private bool m_Stuck;

		private float m_CoolDown;

		public bool FixRotation = true;

		private float m_Speed;

		private bool m_ShouldHide;

		private bool m_Hidden;

		private bool m_ShouldDestroy;

		private Camera m_MainCamera;

		private Renderer[] m_Renderers;

		private const float MaxSpeed = 30f;

		private const float k_MinSpeed = 6f;

		private const float k_Acceleration = 30f;

		private const float k_Deceleration = 40f;

		private const float k_TurningSpeed = 180f;

		private Transform[] m_Waypoints;

		private Vector3 m_TargetDir;

		private Quaternion m_TargetRotation;

		private int m_CurrentTargetWaypointIdx;

		/// <summary>
		/// Needs a path with at least two waypoints: the car starts at the first and targets the
		/// second. Re-enables the component, because Update disables it while no path is set.
		/// </summary>
		public void FollowPath(Path path)
		{
			base.enabled = true;
			m_Waypoints = path.Waypoints;
			Vector3 position = m_Waypoints[0].position;
			Vector3 nextPosition = m_Waypoints[1].position;
			m_CurrentTargetWaypointIdx = 1;
			base.transform.position = position;
			// With FixRotation the model faces backwards, so the look direction is negated here
			// and in Update.
			base.transform.rotation = Quaternion.LookRotation((nextPosition - position) * ((!FixRotation) ? 1 : (-1)));
			// A car spawned inside the view is hidden at once; nothing turns its renderers back
			// on, so it stays invisible for its whole route.
			if (IsVisible)
			{
				Hide();
			}
		}

		private void Awake()
		{
			if (s_CarLayerMask == 0)
			{
				s_CarLayerMask = 1 << LayerMask.NameToLayer("PickableObjects");
			}
			if (s_CarExplosionPrefab == null)
			{
				s_CarExplosionPrefab = UnityEngine.Resources.Load<GameObject>("CarExplosion");
			}
			m_Renderers = GetComponentsInChildren<Renderer>();
			m_MainCamera = Camera.main;
			m_Speed = MaxSpeed;
		}

		private bool IsVisible => m_MainCamera.Sees(base.transform.position);

		private void Hide()
		{
			foreach (Renderer renderer in m_Renderers)
			{
				renderer.enabled = false;
			}
			m_Hidden = true;
		}

		private void Update()
		{
			if (m_Waypoints == null)
			{
				base.enabled = false;
				return;
			}
			// After a near collision the car stands still for one second before doing anything
			// else.
			if (m_CoolDown > 0f)
			{
				m_CoolDown -= UnityEngine.Time.deltaTime;
				return;
			}
			if (m_ShouldDestroy)
			{
				// The explosion appears only for a shown car when it, or a point ten units ahead
				// or behind, is in view; otherwise the car vanishes silently.
				if (!m_Hidden && (IsVisible || m_MainCamera.Sees(base.transform.position + base.transform.forward * 10f) || m_MainCamera.Sees(base.transform.position - base.transform.forward * 10f)))
				{
					UnityEngine.Object.Instantiate(s_CarExplosionPrefab, base.transform.position, Quaternion.identity);
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				if (m_ShouldHide && !m_Hidden && !IsVisible && !m_MainCamera.Sees(base.transform.position + base.transform.forward * 10f) && !m_MainCamera.Sees(base.transform.position - base.transform.forward * 10f))
				{
					Hide();
				}
				Vector3 direction = base.transform.forward;
				if (FixRotation)
				{
					direction *= -1f;
				}
				Vector3 targetPosition = m_Waypoints[m_CurrentTargetWaypointIdx].position;
				float sqrDistance = (base.transform.position - targetPosition).sqrMagnitude;
				// Within ten units of the target waypoint (squared distance 100) the car brakes.
				bool slowDown = sqrDistance < 100f;
				Ray ray = new Ray(base.transform.position + Vector3.up, direction);
				Debug.DrawRay(ray.origin, direction * m_Speed / 3f, Color.cyan);
				RaycastHit hitInfo;
				// The probe grows with speed: at 30 it reaches 10 units, at the minimum of 6 only
				// 2. A car closer than 5 units stops this one outright; a farther car only makes
				// it brake.
				if (Physics.Raycast(ray, out hitInfo, m_Speed / 3f, s_CarLayerMask) && hitInfo.collider.CompareTag("Car"))
				{
					if (hitInfo.distance < 5f)
					{
						m_Speed = 0f;
						m_CoolDown = 1f;
						return;
					}
					slowDown = true;
				}
				// Turns at most pi radians (180 degrees) per second toward the current leg's
				// direction.
				Vector3 forward = Vector3.RotateTowards(base.transform.forward, m_TargetDir, (float)Math.PI * UnityEngine.Time.deltaTime, 0f);
				if (slowDown)
				{
					m_Speed -= k_Deceleration * UnityEngine.Time.deltaTime;
				}
				else
				{
					m_Speed += k_Acceleration * UnityEngine.Time.deltaTime;
				}
				// Example: braking from 30 over a 0.1 s frame gives 26. The result is kept between
				// 6 and 30.
				m_Speed = Mathf.Clamp(m_Speed, k_MinSpeed, MaxSpeed);
				base.transform.position = Vector3.MoveTowards(base.transform.position, targetPosition, m_Speed * UnityEngine.Time.deltaTime);
				base.transform.rotation = Quaternion.LookRotation(forward);
				// Uses the distance measured before this frame's move, so arrival counts once the
				// car starts a frame within 0.1 units of the waypoint.
				if (sqrDistance < 0.010000001f)
				{
					Transform currentWaypoint = m_Waypoints[m_CurrentTargetWaypointIdx];
					int nextWaypointIdx = (m_CurrentTargetWaypointIdx + 1) % m_Waypoints.Length;
					// Reaching the second-to-last waypoint arms hiding for the final leg.
					if (m_CurrentTargetWaypointIdx == m_Waypoints.Length - 2)
					{
						m_ShouldHide = true;
					}
					// The index wraps to 0 only after the last waypoint, which ends the route:
					// with 5 waypoints, arriving at index 4 gives (4+1)%5 = 0.
					if (nextWaypointIdx == 0)
					{
						m_ShouldDestroy = true;
						return;
					}
					Transform nextWaypoint = m_Waypoints[nextWaypointIdx];
					m_TargetDir = nextWaypoint.position - currentWaypoint.position;
					if (FixRotation)
					{
						m_TargetDir *= -1f;
					}
					m_CurrentTargetWaypointIdx = nextWaypointIdx;
				}
				
			}
		}
	}
}
