/*
 * Drives a player's tornado. Each frame it spins the object, resizes the ground disc, cone and
 * tornado visuals to its radius and height, and finds colliders beneath it. It captures the ones
 * whose footprint lies inside the radius. Captured objects move to the Default layer, stay in a
 * list capped near ten entries, and are pulled by SuckObjects into a rising, orbiting stack.
 * Players under the radius are killed instead, but only when the local client owns this view and
 * the other tornado fits entirely inside this one. Capture starts only after
 * GameManager.GameStarted is true, and the static Disabled flag stops every instance at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IOGame
{
    /// <summary>
    /// Attraction of objects towards object in <see cref="Radius"/>
    /// </summary>
    public class ObjectSucking : Photon.MonoBehaviour
    {
        /// <summary>
        /// Get or set object sucking radius
        /// </summary>
        public float Radius { get; set; } = 1;

        public float MinSuckSpeed = 10;
        public float MaxSuckSpeed = 30;
        public float ShakeAmount = 0.05f;
        public float ShakeSpeed = 50;
        public AudioClip SuckSound;

        /// <summary>
        /// Checked in Update; when true, no instance rotates, resizes or captures anything.
        /// </summary>
        public static bool Disabled;

        private bool m_SuckingEnabled;
        private TornadoSkin m_TornadoSkin;
        private AudioSource m_AudioSource;
        private float m_LastHeight;
        private float m_LastRadius;
        private UfoScore m_Score;
        /// <summary>
        /// Captured objects, oldest first; SuckObjects uses each index to pick its orbit radius and
        /// height.
        /// </summary>
        private readonly List<GameObject> m_CurrentObjects = new List<GameObject>();

        /// <summary>
        /// Shared by all instances and filled by the first Awake; zero marks it as not yet built.
        /// </summary>
        private static int s_SuckableObjectsMask;
        private static int s_NonPickableObjectsLayer;

        /// <summary>
        /// The list can hold one more than this: the oldest is removed only once the count is
        /// already above ten, then a new object is added, so it tops out at eleven.
        /// </summary>
        private const int MaxObjectsInTornado = 10;

        private void Awake()
        {
            m_AudioSource = GetComponent<AudioSource>();

            if (s_SuckableObjectsMask == 0)
            {
                s_NonPickableObjectsLayer = LayerMask.NameToLayer("Default");
                // Only PickableObjects and Players are queried; captured objects later move to the
                // Default layer, which drops them out of this mask.
                s_SuckableObjectsMask = 1 << LayerMask.NameToLayer("PickableObjects") | 1 << LayerMask.NameToLayer("Players");
                
            }


            m_Score = GetComponent<UfoScore>();

            m_Cone = transform.Find("Cone").gameObject;
            m_Sphere = transform.Find("Sphere").gameObject;
            m_Tornado = transform.Find("Tornado");

            Transform ufo = transform.Find("Ufo");
            // The tornado visual comes from the skin id on UfoSync and is instantiated under the
            // Tornado child; the Ufo child and the cone are hidden.
            m_TornadoSkin = TornadoSkin.Get(GetComponent<UfoSync>().SkinId);
            m_TornadoSkin.Instantiate(m_Tornado);
            ufo.gameObject.SetActive(false);
            m_Cone.SetActive(false);
        }

        /// <summary>
        /// Runs as a coroutine that polls once per frame until the game starts, so visuals still
        /// resize but nothing is captured before then.
        /// </summary>
        private IEnumerator Start()
        {
            m_SuckingEnabled = false;
            while (!GameManager.GameStarted)
            {
                yield return null;
            }

            m_SuckingEnabled = true;
        }

        private GameObject m_Cone;
        private GameObject m_Sphere;
        private Transform m_Tornado;

        /// <summary>
        /// One static buffer shared by all instances; OverlapSphereNonAlloc writes at most 100
        /// colliders into it and leaves out the rest.
        /// </summary>
        private static Collider[] s_QueryResult = new Collider[100];

        private UfoSkin m_UfoSkin;

        private void PrepareObjectsInRange()
        {
            float height = transform.position.y;
            Vector3 radiusCenter = transform.position;
            radiusCenter.y = 0;
            // Visuals are rebuilt only when radius or height moves beyond a 0.01 tolerance from
            // the previous frame's values.
            if (!Radius.AlmostEquals(m_LastRadius, 0.01f) ||
                !height.AlmostEquals(m_LastHeight, 0.01f))
            {
                // Placed at minus the object's height so the disc and tornado sit at ground level
                // below the flying object.
                m_Sphere.transform.localPosition = new Vector3(0, -height, 0);
                m_Sphere.transform.localScale = new Vector3(2 * Radius, 0.1f, 2 * Radius);

                m_Tornado.localPosition = new Vector3(0, -height, 0);
                float scale;
                if (m_TornadoSkin.ScaleMode == TornadoSkin.TornadoScaleMode.Height)
                {
                    scale = height * m_TornadoSkin.ScaleMultiplier;
                }
                else
                {
                    scale = Radius * m_TornadoSkin.ScaleMultiplier;
                }

                // Only the vertical axis is capped: height 20 with multiplier 0.5 gives scale 10,
                // and a MaxHeight of 8 yields (10, 8, 10).
                m_Tornado.localScale = new Vector3(scale, Mathf.Min(m_TornadoSkin.MaxHeight, scale), scale);

                m_Cone.transform.localScale = new Vector3(Radius, height / 10, Radius);
                m_Cone.transform.localPosition = new Vector3(0, -height, 0);
            }

            m_LastRadius = Radius;
            m_LastHeight = height;

            if (!m_SuckingEnabled)
            {
                return;
            }

            // The sphere is centred on the ground point under the object, and trigger colliders
            // are included.
            int count = Physics.OverlapSphereNonAlloc(radiusCenter, Radius, s_QueryResult, s_SuckableObjectsMask,
                QueryTriggerInteraction.Collide);
            bool wasAnyObjectGrabbed = false;
            for (int i = 0; i < count; i++)
            {
                Collider col = s_QueryResult[i];

                if (col.CompareTag("Player"))
                {
                    // Kills are decided only by the owner of this view, so each attack is resolved
                    // once.
                    if (photonView.isMine )
                    {
                        ObjectSucking otherUfo = col.GetComponentInParent<ObjectSucking>();

                        Vector3 otherUfoPos = col.transform.position;
                        otherUfoPos.y = 0;
                        // The other player must lie entirely inside this radius: with radii 5 and
                        // 2 the centres must be closer than 3, and an opponent of equal or larger
                        // size gives a threshold of zero or less, so it cannot be killed.
                        float attackDstThreshold = Radius - otherUfo.Radius;

                        if ((radiusCenter - otherUfoPos).magnitude < attackDstThreshold)
                        {
                            string herNick = col.GetComponentInParent<UfoSync>().Nick;
                            string myNick = GetComponent<UfoSync>().Nick;
                            // Score is credited only when Kill reports success, using the victim's
                            // nick.
                            if (col.GetComponentInParent<UfoDeathHandler>().Kill(myNick))
                            {
                                m_Score.OnKill(herNick);
                            }
                        }
                    }
                    // Players are never captured, whether or not they were killed.
                    continue;
                }

                //check if in cylinder directly over object radius
                Bounds bounds = col.bounds;
                Vector3 minPos = bounds.min;
                minPos.y = 0;
                Vector3 maxPos = bounds.max;
                maxPos.y = 0;
                float radiusSquared = Radius * Radius;
                // Both horizontal corners of the bounds must be inside the circle for capture;
                // otherwise the object only shakes, and only if its pivot is inside the radius.
                if (!((minPos - radiusCenter).sqrMagnitude < radiusSquared &&
                    (maxPos - radiusCenter).sqrMagnitude < radiusSquared))
                {
                    Transform tr = col.transform;
                    if ((radiusCenter - tr.position).sqrMagnitude < radiusSquared)
                    {
                        // A sine of time adds a small x offset each frame, which makes an object
                        // too large to lift shake.
                        float offset = Mathf.Sin(Time.time * ShakeSpeed) * ShakeAmount;
                        Vector3 pos = tr.position;
                        pos.x += offset;
                        tr.position = pos;
                    }
                    continue;
                }

                if (col.CompareTag("Car"))
                {
                    // Disabling the behaviour stops its Update, so the car or human no longer
                    // moves itself while being pulled.
                    col.GetComponent<Car>().enabled = false;
                }
                else if (col.CompareTag("Human"))
                {
                    col.GetComponent<Human>().enabled = false;
                }

                // The capture sound starts at most once per frame, on the first object grabbed in
                // that frame.
                if (!wasAnyObjectGrabbed)
                {
                    wasAnyObjectGrabbed = true;
                    m_AudioSource.clip = SuckSound;
                    m_AudioSource.Play();
                }

                col.transform.Rotate(transform.right, Random.Range(-60f, 60f));
                // Uses the world-space top of the bounds: a top at 20 with the cap of 10 scales
                // the object by 0.5.
                float initialSize = col.bounds.max.y;
                const float maxHeight = 10;

                if (initialSize > maxHeight)
                {
                    float scale = maxHeight / initialSize;
                    col.transform.localScale *= scale;
                }
                

                // Destroys the oldest captured object to keep the stack bounded.
                if (m_CurrentObjects.Count > MaxObjectsInTornado)
                {
                    Destroy(m_CurrentObjects[0].gameObject);
                    m_CurrentObjects.RemoveAt(0);
                }

                m_CurrentObjects.Add(col.gameObject);
                // Every client captures locally, but only the owner adds score.
                if (photonView.isMine)
                {
                    m_Score.OnObjectSucked();
                }

                // Moving the object to Default removes it from the query mask, so it is not
                // captured again in later frames.
                col.gameObject.layer = s_NonPickableObjectsLayer;
            }
        }

        private void Update()
        {
            if (Disabled)
            {
                return;
            }
            // Spins 90 degrees per second; SuckObjects orbits captured objects around this
            // transform's position.
            transform.Rotate(Vector3.up, Time.deltaTime * 90);
            PrepareObjectsInRange();
            SuckObjects();
        }

        private void SuckObjects()
        {
            Vector3 ufoPos = transform.position;
            Vector3 ufoPos2D = ufoPos;
            ufoPos2D.y = 0;
            float height = ufoPos.y;
            int count = m_CurrentObjects.Count;
            // Destroyed entries stay in the list as null and are skipped.
            for (int i = count - 1; i >= 0; i--)
            {
                GameObject col = m_CurrentObjects[i];
                if (col == null)
                {
                    continue;
                }
                Transform colTransform = col.transform;
                float t = UnityEngine.Random.Range(MinSuckSpeed, MaxSuckSpeed);
                Vector3 direction = colTransform.position;
                direction.y = 0;
                direction = (direction - ufoPos2D).normalized;
                // Newer objects orbit closer: index 0 targets 0.7 of the radius and index 10
                // targets 0.3, while the horizontal direction keeps each object on its current
                // side.
                Vector3 finalPos = ufoPos2D + (direction * (Radius * Mathf.Lerp(0.7f, 0.3f, i / 10f)));
                // Older objects sit higher: with 10 objects and the tornado at height 20, index 0
                // targets (10 - 0) * 20 / 20 = 10 and index 9 targets 1.
                finalPos.y = (count - i) * (height / 2 / 10);
                // A random speed per object and frame makes the pull toward the target uneven.
                Vector3 pos = Vector3.Lerp(colTransform.position, finalPos, Time.deltaTime * t);
                colTransform.position = pos;
                colTransform.RotateAround(transform.position, Vector3.up, Time.deltaTime * 360);
            }
        }

        private void OnDestroy()
        {
            // Captured objects are destroyed together with the tornado.
            foreach (var goCol in m_CurrentObjects)
            {
                Destroy(goCol);
            }
        }
    }
}
