// Stand-in for the Unity engine's parts: transforms, camera projection, box physics, renderers,
// sound (no device: plays are noted), animation and particle state, PlayerPrefs kept in a file,
// quality settings. Written from the scripts' calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// With worldPositionStays only position and rotation are kept in this stub. localScale is
        /// left as it was, so the world scale changes under a scaled parent, whereas Unity also
        /// adjusts the local scale to keep the world scale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public Transform GetChild(int index) => m_Children[index];
        /// <summary>
        /// This stub matches only direct children by their whole name, while Unity's Transform.Find
        /// also takes a slash-separated path down the hierarchy.
        /// </summary>
        public Transform Find(string n) => m_Children.FirstOrDefault(c => c.gameObject.name == n);
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => InverseTransformVector(p - position);
        public Vector3 InverseTransformVector(Vector3 v) => Divide(Quaternion.Inverse(rotation) * v, lossyScale);

        static Vector3 Divide(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        /// <summary>
        /// A transform without a parent stays where it is in this stub, while Unity moves a root
        /// object to the top of its scene's root order.
        /// </summary>
        public void SetAsFirstSibling()
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent?.m_Children.Insert(0, this);
        }

        /// <summary>Rotates about an axis in local space.</summary>
        public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        internal IEnumerable<Transform> Subtree() => new[] { this }.Concat(m_Children.ToArray().SelectMany(c => c.Subtree()));
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// aspect starts at a fixed 16:9 here, whereas Unity takes a camera's aspect from the
        /// screen or target texture until it is set.
        /// </summary>
        public float aspect = 16f / 9;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.Find<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float HalfHeight(float depth) => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) * depth;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(v.z);
            return new Vector3(v.x / (h * aspect) / 2 + 0.5f, v.y / h / 2 + 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2 * h * aspect, (p.y - 0.5f) * 2 * h, p.z);
        }
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    /// <summary>Draws nothing; its bounds are a unit box scaled by the transform.</summary>
    public class Renderer : Behaviour
    {
        public Material sharedMaterial;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class Collider : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Follows the transform's position and scale; rotation is not applied.</summary>
        public override Bounds bounds => new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center), Vector3.Scale(transform.lossyScale, size));
    }

    public enum QueryTriggerInteraction { UseGlobal, Collide }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public static class LayerMask
    {
        static readonly List<string> s_Layers = new List<string> { "Default" };

        /// <summary>"Default" is layer 0; every other name gets a layer of its own.</summary>
        public static int NameToLayer(string name)
        {
            // Unity returns -1 for a name that is not a defined layer, while this stub adds the
            // name instead.
            if (!s_Layers.Contains(name))
                s_Layers.Add(name);
            return s_Layers.IndexOf(name);
        }
    }

    /// <summary>Queries on the axis-aligned boxes of enabled colliders on active objects.</summary>
    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int mask) => Engine.Find<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0);

        /// <summary>
        /// query is ignored here, whereas Unity uses it to decide whether trigger colliders are
        /// returned.
        /// </summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask,
            QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius)
                    results[count++] = c;
                if (count == results.Length)
                    break;
            }
            return count;
        }

        /// <summary>A collider that holds the ray's origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                if (b.Contains(ray.origin))
                    continue;
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                    float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                    float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z;
                    float hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                    if (MathF.Abs(d) < 1e-8f)
                    {
                        if (o < lo || o > hi)
                            far = -1;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
            Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    /// <summary>No sound device: each play is noted in Played, so a run can tell which sound played.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> Played = new List<AudioClip>();

        public AudioClip clip;

        public void Play() => Played.Add(clip);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Played.Add(clip);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class Animation : Behaviour
    {
        public string Playing;

        /// <summary>
        /// This stub always returns true, whereas Unity's Animation.Play returns false when no clip
        /// of that name can be played.
        /// </summary>
        public bool Play(string animation)
        {
            Playing = animation;
            return true;
        }
    }

    public enum ParticleSystemScalingMode { Hierarchy, Local }

    public class ParticleSystem : Component
    {
        ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) => m_System = system;
            public ParticleSystemScalingMode scalingMode { get => m_System.m_ScalingMode; set => m_System.m_ScalingMode = value; }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class Canvas : Behaviour { }

    public static class QualitySettings
    {
        static int s_Level = 3;
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    /// <summary>
    /// Kept in a file outside the repository (IOGAME_PREFS, else ~/.config/IOGame/PlayerPrefs.txt);
    /// Save writes it, and so does the end of the program.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path = Environment.GetEnvironmentVariable("IOGAME_PREFS") ??
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "IOGame", "PlayerPrefs.txt");

        static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();

        /// <summary>Points the prefs at another file and reads it.</summary>
        public static string FilePath
        {
            get => s_Path;
            set { s_Path = value; s_Values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null)
                    return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(s_Path))
                {
                    foreach (string[] p in File.ReadAllLines(s_Path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    {
                        string v = Uri.UnescapeDataString(p[2]);
                        s_Values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
                    }
                }
                return s_Values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            if (s_Values == null)
                return;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(s_Path)));
            File.WriteAllLines(s_Path, s_Values.Select(p =>
                $"{Uri.EscapeDataString(p.Key)}\t{(p.Value is int ? "i" : p.Value is float ? "f" : "s")}\t" +
                Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }
}
