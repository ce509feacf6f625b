/*
 * Shows floating "+score" popups from a pool of ten Text clones. OnScore places the next pool slot
 * at the template position and releases the previous one to fly up. Update also releases the
 * current one after a second with no new score and nothing moving. Moving texts rise until they
 * pass y 300, then are parked off-screen again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class ScoreUI : MonoBehaviour
    {
        public Text ScoreTextTemplate;
        public Text KillCountText;

        private readonly List<RectTransform> m_MovingTexts = new List<RectTransform>();
        private Vector2 m_InitialPosition;
        /// <summary>
        /// MaxValue keeps the one-second timeout in Update from firing until OnScore sets a real
        /// time.
        /// </summary>
        private float m_LastTime = float.MaxValue;
        /// <summary>
        /// -1 means no popup is currently held at the start position.
        /// </summary>
        private int m_CurrentIdx = -1;
        private Text[] m_Texts;

        private void Awake()
        {
            m_Texts = new Text[10];
            m_InitialPosition = ScoreTextTemplate.GetComponent<RectTransform>().anchoredPosition;
            for (int i = 0; i < m_Texts.Length; i++)
            {
                m_Texts[i] = Instantiate(ScoreTextTemplate);
                m_Texts[i].transform.parent = transform;
                m_Texts[i].transform.localScale = Vector3.one;
                // Parked far off-screen until used.
                m_Texts[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-9000, -9000);
            }

            Destroy(ScoreTextTemplate);
        }

        public void OnScore(int score)
        {
            if (m_CurrentIdx != -1)
            {
                m_MovingTexts.Add(m_Texts[m_CurrentIdx].GetComponent<RectTransform>());
            }
            // Slots are reused in a cycle of ten: after slot 9 comes slot 0.
            m_CurrentIdx = (m_CurrentIdx + 1) % m_Texts.Length;
            m_Texts[m_CurrentIdx].GetComponent<RectTransform>().anchoredPosition = m_InitialPosition;
            m_Texts[m_CurrentIdx].text = string.Format("+{0}", score);

            m_LastTime = Time.time;
        }

        private void Update()
        {
            if (m_CurrentIdx != -1 && m_MovingTexts.Count == 0 && Time.time > m_LastTime + 1)
            {
                m_MovingTexts.Add(m_Texts[m_CurrentIdx].GetComponent<RectTransform>());
                m_CurrentIdx = -1;
                m_LastTime = float.MaxValue;
            }
            for (int i = m_MovingTexts.Count - 1; i >= 0; i--)
            {
                var rect = m_MovingTexts[i];
                var anchored = rect.anchoredPosition;
                // Rises 1000 units per second, so a text starting at y 0 passes 300 in about 0.3
                // seconds.
                anchored.y += Time.deltaTime * 1000;
                rect.anchoredPosition = anchored;

                if (rect.anchoredPosition.y > 300)
                {
                    rect.anchoredPosition = new Vector2(-9000, -9000);
                    m_MovingTexts.RemoveAt(i);
                }
            }
        }

        public void UpdateKillCount(object killCount)
        {
            KillCountText.text = string.Format("Kills: {0}", killCount);
        }
    }
}
