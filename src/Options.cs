/*
 * Stores audio volume, graphics quality and nickname in PlayerPrefs. The static Init applies the
 * saved volume and quality. The NickName getter creates and saves a random name on first use, and
 * SetNick overwrites it with any non-blank input. As a component, it fills the options menu
 * controls from the saved values and writes changes back as the player edits them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class Options : MonoBehaviour
    {
        public Slider VolumeSlider;
        public Dropdown QualityDropdown;

        [ContextMenu("Clear Prefs")]
        public void DebugClearPrefs()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        /// <summary>
        /// A missing volume reads as 1, and a missing quality falls back to the current quality
        /// level.
        /// </summary>
        private static void Load(out float volume, out int quality)
        {
            volume = PlayerPrefs.GetFloat("volume", 1);
            quality = PlayerPrefs.GetInt("quality", -1);
            if (quality == -1)
            {
                quality = QualitySettings.GetQualityLevel();
            }
        }

        public static void Init()
        {
            float volume;
            int quality;
            Load(out volume, out quality);
            AudioListener.volume = volume;
            if (quality != -1)
            {
                QualitySettings.SetQualityLevel(quality);
            }
        }

        public static string NickName
        {
            get
            {
                string nick = PlayerPrefs.GetString("nick", null);
                if (!string.IsNullOrWhiteSpace(nick))
                {
                    return nick;
                }

                // A blank or missing stored nick is replaced by a random name, which is saved so
                // later reads return the same one.
                nick = GameManager.RandomName();
                PlayerPrefs.SetString("nick", nick);
                PlayerPrefs.Save();
                return nick;
            }
        }

        public static void SetNick(string nick)
        {
            // Null, empty or whitespace-only names are ignored, keeping the previous nick.
            if (string.IsNullOrWhiteSpace(nick))
            {
                return;
            }

            PlayerPrefs.SetString("nick", nick);
            PlayerPrefs.Save();
        }

        private void Awake()
        {
            int quality;
            float volume;
            Load(out volume, out quality);
            VolumeSlider.value = volume;

            QualityDropdown.options.Clear();
            // Options are added in QualitySettings.names order, so an option index equals a
            // quality level index.
            foreach (string name in QualitySettings.names)
            {
                QualityDropdown.options.Add(new Dropdown.OptionData {text = name});
            }
            // Both control values are set before the listeners are attached, so loading them does
            // not call OnQualitySelected or OnVolumeChanged.
            QualityDropdown.value = quality;
            QualityDropdown.onValueChanged.AddListener(OnQualitySelected);
            VolumeSlider.onValueChanged.AddListener(OnVolumeChanged);
        }

        private void OnDestroy()
        {
            QualityDropdown.onValueChanged.RemoveListener(OnQualitySelected);
            VolumeSlider.onValueChanged.RemoveListener(OnVolumeChanged);
        }

        private static void OnVolumeChanged(float value)
        {
            AudioListener.volume = value;
            // Not saved here; the value is written on the next PlayerPrefs.Save or when Unity
            // saves prefs on quit.
            PlayerPrefs.SetFloat("volume", value);
        }

        private static void OnQualitySelected(int quality)
        {
            PlayerPrefs.SetInt("quality", quality);
            QualitySettings.SetQualityLevel(quality);
        }
    }
}
