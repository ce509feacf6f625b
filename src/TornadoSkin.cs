/*
 * Defines tornado skin assets. Get loads every TornadoSkin from Resources on its first call,
 * caches them in a static array and returns the one with the matching id, or the first loaded skin
 * as a fallback. Instantiate creates the skin's prefab under a parent and can switch its particle
 * systems to hierarchy scaling so that they follow the parent's scale.
 */
using System.Linq;
using UnityEngine;

namespace IOGame
{
    [CreateAssetMenu]
    public class TornadoSkin : ScriptableObject, ISkin
    {
        public int Id;

        public GameObject TornadoPrefab;

        public TornadoScaleMode ScaleMode;
        public float MaxHeight;
        public float ScaleMultiplier;

        public bool ForceHierarchyScaling = true;
        public Vector3 PreviewLocalPosition = Vector3.zero;

        public int GetId() => Id;

        static TornadoSkin[] s_AllSkins;

        public static TornadoSkin Get(int id)
        {
            if (s_AllSkins == null)
                s_AllSkins = Resources.LoadAll<TornadoSkin>(""); // Get all

            // SingleOrDefault throws when two loaded skins have the same id, so skin ids must be
            // unique.
            var matchingSkin = s_AllSkins.SingleOrDefault(i => i.GetId() == id);

            // The fallback needs at least one TornadoSkin to be loadable from Resources.
            return matchingSkin != null ? matchingSkin : s_AllSkins[0]; // Return default
        }

        public GameObject Instantiate(Transform parent, Vector3? initialScale = null, Quaternion? initialRotation = null)
        {
            var instance = Instantiate(TornadoPrefab);

            var particleSystems = instance.GetComponentsInChildren<ParticleSystem>();

            if (ForceHierarchyScaling)
            {
                foreach (var p in particleSystems)
                {
                    var main = p.main;
                    main.scalingMode = ParticleSystemScalingMode.Hierarchy;
                }
            }

            // The parent is set before scale, position and rotation, so those values are applied
            // relative to the parent.
            instance.transform.parent = parent;

            if (initialScale.HasValue)
                instance.transform.localScale = initialScale.Value;

            instance.transform.localPosition = Vector3.zero; // It's always local zero

            if (initialRotation.HasValue)
                instance.transform.localRotation = initialRotation.Value;

            return instance;
        }

        public enum TornadoScaleMode
        {
            Radius,
            Height
        }
    }
}
