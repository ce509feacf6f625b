/*
 * Keeps a scoreboard of every registered player. RegisterUfo adds a Score row per player id and
 * keeps the latest UfoScore for it. Once a second the coroutine copies live scores into the rows,
 * sorts them highest first and fills the top three lines. It shows the local player on the fourth
 * line when that player ranks below third. FillList builds a full ranked table from a template row
 * and reports the local player's rank. Instance points at the most recently awakened list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class PlayerList : MonoBehaviour
    {
        public static PlayerList Instance { get; private set; }

        public GameObject[] ScoreLines;

        private void Awake()
        {
            Instance = this;

            // Each score line must have its name Text first and its score Text second among its
            // child Texts.
            for (int i = 0; i < 4; i++)
            {
                var texts = ScoreLines[i].GetComponentsInChildren<Text>();
                m_NameTexts[i] = texts[0];
                m_ScoreTexts[i] = texts[1];
            }
        }
        private readonly Dictionary<int, UfoScore> m_ScoreForPlayer = new Dictionary<int, UfoScore>();
        private readonly List<Score> m_Players = new List<Score>();
        private readonly Text[] m_NameTexts = new Text[4];
        private readonly Text[] m_ScoreTexts = new Text[4];

        private class Score
        {
            public int Id;
            public string Nick;
            public int Value;
            public Color Color;
            public bool IsMine;
        }

        private IEnumerator Start()
        {
            // Waits one frame before the first refresh.
            yield return null;
            WaitForSeconds wait = new WaitForSeconds(1f);
            while (true)
            {
                foreach (var player in m_Players)
                {
                    // Unity's null check is true for a destroyed UfoScore, so that row keeps its
                    // last value.
                    var ufoScore = m_ScoreForPlayer[player.Id];
                    if (ufoScore == null)
                    {
                        continue;
                    }
                    player.Value = ufoScore.Score;
                }
                

                m_Players.Sort(CompareScore);

                for (int i = 0; i < 3; i++)
                {
                    if (i >= m_Players.Count)
                    {
                        ScoreLines[i].SetActive(false);
                        continue;
                    }

                    Score player = m_Players[i];
                    
                    ScoreLines[i].SetActive(true);
                    m_NameTexts[i].color = player.Color;
                    m_NameTexts[i].text = string.Format("{0}. {1}", i+1, player.Nick);
                    m_ScoreTexts[i].text = player.Value.ToString();
                }

                // Stays 0 when no local player is registered, which hides the fourth line.
                int myRank = 0;
                for (int i  = 0; i < m_Players.Count; i++)
                {
                    if (m_Players[i].IsMine)
                    {
                        myRank = i;
                        break;
                    }
                }

                // Rank is zero-based, so 3 means fourth place; the line displays myRank + 1.
                if (myRank >= 3)
                {
                    ScoreLines[3].SetActive(true);
                    Score player = m_Players[myRank];

                    m_NameTexts[3].color = player.Color;
                    m_NameTexts[3].text = string.Format("{0}. {1}", myRank + 1, player.Nick);
                    m_ScoreTexts[3].text = player.Value.ToString();
                }
                else
                {
                    ScoreLines[3].SetActive(false);
                }
                yield return wait;
            }
        }

        /// <summary>
        /// myRank is the zero-based position of the local player after sorting, or 0 when there is
        /// none; the local player's name ends with "*", and both texts use the player's color.
        /// </summary>
        public void FillList(GameObject lineTemplate, out int myRank)
        {
            m_Players.Sort(CompareScore);
            int rank = 0;
            myRank = 0;

            foreach (var player in m_Players)
            {
                GameObject go = Instantiate(lineTemplate);
                go.transform.parent = lineTemplate.transform.parent;
                go.transform.localScale = Vector3.one;

                var texts = go.GetComponentsInChildren<Text>();
                if (player.IsMine)
                {
                    myRank = rank;
                }
                texts[0].text = string.Format("{0}. {1} {2}", rank + 1, player.Nick, player.IsMine ? "*" : "");
                texts[0].color = player.Color;
                texts[1].text = string.Format("{0}", player.Value);
                texts[1].color = player.Color;

                ++rank;
            }
        }

        /// <summary>
        /// Sorts descending by Value; equal scores compare as 0, and List.Sort is not stable, so
        /// tied players may swap order between refreshes.
        /// </summary>
        private static int CompareScore(Score a, Score b)
        {
            if (a.Value > b.Value)
            {
                return -1;
            }
            if (a.Value >= b.Value)
            {
                return 0;
            }
            return 1;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void RegisterUfo(UfoScore ufo)
        {
            // Only the first registration of an id creates a row; later calls replace only the
            // UfoScore reference and leave nick, color and ownership unchanged.
            if (!m_ScoreForPlayer.ContainsKey(ufo.Id))
            {
                m_Players.Add(new Score
                {
                    Id = ufo.Id,
                    Value = ufo.Score,
                    IsMine = ufo.IsLocal,
                    Color = ufo.Color,
                    Nick = ufo.Nick
                });
            }
            m_ScoreForPlayer[ufo.Id] = ufo;
        }

        public void UnregisterUfo(UfoScore ufo)
        {
            // Stores the given reference under its id; the player's row remains in m_Players and
            // keeps being listed, with its last value once the UfoScore is destroyed.
            m_ScoreForPlayer[ufo.Id] = ufo;
        }
    }
}
