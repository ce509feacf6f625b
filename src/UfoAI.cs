/*
 * Steers a computer-controlled saucer until the static Disabled flag ends the loop. Each pass
 * picks a target with GetTarget, then flies straight toward it at UfoMovement.Speed. The pass ends
 * when the expected travel time plus one second has run out, or when the chosen object has been
 * sucked. Candidate objects found by earlier searches are kept per saucer and reused before any
 * new search. The hint positions, the layer mask and the overlap buffer are static and shared by
 * all saucers.
 */
using System.Linq;
using UnityEngine;

namespace IOGame
{
    public class UfoAI : Photon.MonoBehaviour
    {
        public static bool Disabled;

        LevelBounds m_Bounds;
        ObjectSucking m_Sucking;

        static int s_LayerMask;
        bool m_FirstSearch = true;

        static Vector3[] s_HintPositions;
        readonly System.Collections.Generic.List<Collider> m_PossibleTargets = new System.Collections.Generic.List<Collider>();

        /// <summary>
        /// Radii are tried smallest first, so nearby objects are found before the search widens.
        /// </summary>
        readonly float[] m_SearchRadiuses = new float[] { 5, 10, 25, 50, 70, 100 };
        /// <summary>
        /// A shared buffer for OverlapSphereNonAlloc, which returns at most 100 hits per query.
        /// </summary>
        static Collider[] s_Colliders = new Collider[100];

        void Awake()
        {
            if (s_HintPositions == null)
                s_HintPositions = GameObject.FindGameObjectsWithTag("AIHint").Select(i => i.transform.position).ToArray();
        }

        System.Collections.IEnumerator Start()
        {
            m_Bounds = FindObjectOfType<LevelBounds>();
            m_Sucking = GetComponent<ObjectSucking>();

            if (s_LayerMask == 0)
                s_LayerMask = 1 << LayerMask.NameToLayer("PickableObjects");

            while (!Disabled)
            {
                var target = GetTarget(out var targetCollider);
                var hasTargetCollider = targetCollider != null;

                Debug.DrawRay(target, Vector3.up * 10, Color.blue, 30);

                var finalPos = target;
                finalPos.y = transform.position.y;

                var direction = (finalPos - transform.position).normalized;
                // Time budget for one leg: the distance divided by the speed, plus one second. For
                // example, 21 units at speed 7 gives 3 s + 1 s = 4 s.
                var nextTargetSearchTime = Time.time + (transform.position - finalPos).magnitude / UfoMovement.Speed + 1;

                while (Time.time < nextTargetSearchTime && !Disabled)
                {
                    // Target already sucked - stop
                    if (hasTargetCollider)
                    {
                        if (targetCollider == null || targetCollider.gameObject.layer == 0) // In Unity they're null, but in Photon they have zero layer
                            break;
                    }

                    Debug.DrawLine(transform.position, finalPos, Color.red);

                    transform.Translate(direction * Time.deltaTime * UfoMovement.Speed, Space.World);

                    yield return null;
                }

                targetCollider = null;
            }
        }

        Vector3 GetTarget(out Collider collider)
        {
            // This is the square of the suck diameter, compared in CheckSize with the squared
            // diagonal of an object's bounds. For example, radius 2 gives 16, so bounds of size
            // (2, 2, 2), with a squared length of 12, are small enough.
            var sqrDiameter = m_Sucking.Radius * 2 * m_Sucking.Radius * 2;

            // Clean up from last search
            {
                if (m_PossibleTargets.Count > 0)
                {
                    // The loop walks backwards so that RemoveAt does not shift entries that are
                    // still to be checked.
                    for (var i = m_PossibleTargets.Count - 1; i >= 0; --i)
                    {
                        if (m_PossibleTargets[i] == null || m_PossibleTargets[i].gameObject.layer == 0) // Was eaten (null, or zero layer in Photon) - remove
                        {
                            m_PossibleTargets.RemoveAt(i);
                        }
                    }
                }
            }

            // First check if any of our last targets are closer
            collider = GetNearest(m_PossibleTargets, transform.position);

            if (collider != null)
                return collider.transform.position;

            var randomPoint = Random.insideUnitSphere;

            // First search is at random hint object
            Vector3 worldPos;

            if (m_FirstSearch)
            {
                m_FirstSearch = false;

                // The int form of Random.Range excludes its upper bound, so any hint can be
                // picked. At least one AIHint object must exist.
                worldPos = s_HintPositions[Random.Range(0, s_HintPositions.Length)];
            }
            else
                worldPos = transform.position + (randomPoint.normalized * 20);

            // The search point is clamped to the level bounds and set on the ground plane before
            // the overlap queries.
            worldPos = m_Bounds.Clamp(worldPos);

            worldPos.y = 0;

            // Try to get a collider in the search radius
            for (var i = 0; i < m_SearchRadiuses.Length; i++)
            {
                var radius = m_SearchRadiuses[i];

                var size = Physics.OverlapSphereNonAlloc(worldPos, radius, s_Colliders, s_LayerMask);

                if (size > 0)
                {
                    // Filter results
                    for (var j = 0; j < size; j++)
                    {
                        var candidate = s_Colliders[j];

                        // Humans are skipped, as are cars whose Car component is enabled and
                        // objects too big for the current suck radius.
                        var itsCar = candidate.CompareTag("Car") && candidate.GetComponent<Car>().enabled;

                        if (!candidate.CompareTag("Human") && !itsCar && CheckSize(candidate, sqrDiameter))
                            m_PossibleTargets.Add(candidate);
                    }

                    // Candidates added here stay in the list, so later calls can choose among them
                    // without a new overlap query.
                    collider = GetNearest(m_PossibleTargets, transform.position);

                    if (collider != null)
                        return collider.transform.position;
                }
            }

            // When no radius finds anything, the search point becomes the destination with no
            // collider, and the move loop then runs for its full time.
            collider = null;

            return worldPos;
        }

        static Collider GetNearest(System.Collections.Generic.List<Collider> colliders, Vector3 point)
        {
            var count = colliders.Count;

            if (count > 0)
            {
                var index = 0;
                var distance = float.MaxValue;

                for (var i = 0; i < count; i++)
                {
                    var newDistance = Vector3.SqrMagnitude(point - colliders[i].transform.position);

                    if (newDistance < distance)
                    {
                        distance = newDistance;
                        index = i;
                    }
                }

                // The nearest entry wins by squared distance. On a tie the earlier entry is kept,
                // because only a strictly smaller distance replaces it.
                return colliders[index];
            }

            return null;
        }

        static bool CheckSize(Collider collider, float sqrDiameter) => collider.bounds.size.sqrMagnitude < sqrDiameter;
    }
}
