/*
 * Shows the time left in the round as minutes and seconds, rounded up to whole seconds, and
 * rewrites the text only when that count changes; for example 90.2 seconds becomes 91 and shows
 * "01:31".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class TimeUI : MonoBehaviour
    {
        Text m_Text;

        void Awake()
        {
            m_Text = GetComponentInChildren<Text>();
        }

        System.Collections.IEnumerator Start()
        {
            while (true)
            {
                var seconds = Mathf.CeilToInt(GameManager.TimeToEnd);

                if (seconds != m_LastSeconds)
                {
                    var span = TimeSpan.FromSeconds(seconds);
                    m_Text.text = span.ToString("mm\\:ss");

                    m_LastSeconds = seconds;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Starts at int.MaxValue so that the first frame's second count differs and the text gets
        /// written.
        /// </summary>
        int m_LastSeconds = int.MaxValue;
    }
}
