/*
 * Holds an ordered list of waypoint transforms taken from this object's children, which callers
 * read as consecutive segments.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IOGame
{
    public class Path : MonoBehaviour
    {
        public Color DebugColor = Color.green;

        public bool IsHumanPath;

        private static List<Path> s_AllPaths;

        private float m_Length;
        private Transform[] m_Waypoints;

        public Transform[] Waypoints
        {
            get { return m_Waypoints; }
        }

        private void Awake()
        {
            // Includes every descendant in hierarchy order, except this object's own transform.
            m_Waypoints = GetComponentsInChildren<Transform>().Where(i => i != transform).ToArray();
        }

        /// <summary>
        /// Valid idx runs from 0 to Waypoints.Length - 2, since each segment ends at the next
        /// waypoint.
        /// </summary>
        public void GetSegment(int idx, out Vector3 p0, out Vector3 p1)
        {
            p0 = m_Waypoints[idx].position;
            p1 = m_Waypoints[idx + 1].position;
        }

        private void OnDrawGizmos()
        {
        }
    }
}
