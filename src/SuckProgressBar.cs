/*
 * Shows suck progress as a fill image and a percentage label, redrawn by a coroutine that checks
 * once a second. The clamped value is kept in a static field, so the static Value getter can read
 * it without a reference to the bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class SuckProgressBar : MonoBehaviour
    {
        public Image FillImage;
        public Text Text;

        static float s_Value;

        void Awake()
        {
            // A new bar resets the shared static value, since a static field keeps its value from
            // any earlier bar.
            s_Value = 0;
        }

        public void SetProgress01(float progress)
        {
            s_Value = Mathf.Clamp01(progress);
        }

        System.Collections.IEnumerator Start()
        {
            var wait = new WaitForSeconds(1);

            Text.text = 0.ToString("F2") + " %";
            FillImage.fillAmount = 0;

            var lastValue = 0f;

            while (true)
            {
                // The label is redrawn only when the value changed; for example 0.1234 shows as
                // "12.34 %".
                if (s_Value != lastValue)
                {
                    Text.text = (s_Value * 100).ToString("F2") + " %";
                    FillImage.fillAmount = s_Value;

                    lastValue = s_Value;
                }

                yield return wait;
            }
        }

        public static float Value => s_Value;
    }
}
