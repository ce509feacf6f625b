/*
 * Defines saucer skin assets. Get loads every UfoSkin from Resources once and returns the skin
 * with the matching id, or the first loaded skin when none matches.
 */
using System.Linq;
using UnityEngine;

namespace IOGame
{
    [CreateAssetMenu]
    public class UfoSkin : ScriptableObject, ISkin
    {
        public int Id;

        public GameObject Prefab;

        public int GetId() => Id;

        static UfoSkin[] s_AllSkins;

        public static UfoSkin Get(int id)
        {
            if (s_AllSkins == null)
                s_AllSkins = Resources.LoadAll<UfoSkin>(""); // Get all

            var matchingSkin = s_AllSkins.SingleOrDefault(i => i.GetId() == id);

            return matchingSkin != null ? matchingSkin : s_AllSkins[0]; // Return default
        }
    }
}
