/*
 * Lets the player browse tornado skins and remembers the choice in PlayerPrefs under "skinId". All
 * TornadoSkin assets in Resources are loaded once into a static array. OnEnable finds the saved id
 * in it, Next and Previous move through it with wraparound, and UpdateSkin saves the new id and
 * replaces the preview object. GetSkinIdForAI maps an AI name to a skin from the same array.
 */
using System.Linq;
using UnityEngine;

namespace IOGame
{
    public class SkinSelection : MonoBehaviour
    {
        public Transform SkinParent;
        public Transform UfoSkinParent;

        private GameObject m_CurrentSkinObject;
        private int m_SelectedIdx;

        private static ISkin[] s_Skins;

        private void OnEnable()
        {
            int id = PlayerPrefs.GetInt("skinId", 0);
            int idx = 0;
            GetSkins();
            // If the saved id is not found, the previous index is kept, which is 0 on first
            // enable.
            foreach (ISkin skin in s_Skins)
            {
                if (skin.GetId() == id)
                {
                    m_SelectedIdx = idx;
                    break;
                }

                idx++;
            }
            UpdateSkin();
        }

        public static int SelectedSkinId
        {
            get { return PlayerPrefs.GetInt("skinId", 0); }
        }

        public static int GetSkinIdForAI(string aiName)
        {
            ISkin[] skins = GetSkins();

            // The hash makes the choice repeatable for the same name within a run.
            int idx = Mathf.Abs(aiName.GetHashCode()) % skins.Length;
            return skins[idx].GetId();
        }

        public void Next()
        {
            m_SelectedIdx = (m_SelectedIdx + 1) % s_Skins.Length;
            UpdateSkin();
        }

        private void OnDisable()
        {
            if (m_CurrentSkinObject != null)
            {
                Destroy(m_CurrentSkinObject);
            }
        }

        public void Previous()
        {
            m_SelectedIdx--;
            if (m_SelectedIdx < 0)
            {
                m_SelectedIdx = s_Skins.Length - 1;
            }
            UpdateSkin();
        }

        private void UpdateSkin()
        {
            PlayerPrefs.SetInt("skinId", s_Skins[m_SelectedIdx].GetId());
            PlayerPrefs.Save();
            if (m_CurrentSkinObject != null)
            {
                Destroy(m_CurrentSkinObject);
            }

            // The cast holds because every entry is loaded as TornadoSkin.
            TornadoSkin skin = (TornadoSkin) s_Skins[m_SelectedIdx];
            m_CurrentSkinObject = skin.Instantiate(SkinParent, Vector3.one * skin.ScaleMultiplier, Quaternion.identity);
            // Height-mode skins get a configured preview offset; others keep their instantiated
            // position.
            if (skin.ScaleMode == TornadoSkin.TornadoScaleMode.Height)
            {
                m_CurrentSkinObject.transform.localPosition = skin.PreviewLocalPosition;
            }
            
        }

        private static ISkin[] GetSkins()
        {
            if (s_Skins == null)
            {
                s_Skins = Resources.LoadAll<TornadoSkin>("").Cast<ISkin>().ToArray();
            }
            return s_Skins;
        }

        public void Update()
        {

        }
    }
}
