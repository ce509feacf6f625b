/*
 * Drives the end-of-round panel: Awake registers the single instance and hides it, and the static
 * Show makes it visible. Online, Show fills the player list from the template line and plays the
 * win sound only when the local rank is 0. Offline, it turns the progress bar value into a
 * percentage score and saves it as the best score in PlayerPrefs when it is higher. Show needs
 * Awake to have run first, because the instance is set there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IOGame
{
    public class TimeOutUI : MonoBehaviour
    {
        public AudioClip WinSound;
        public AudioClip LoseSound;

        public Text SingleplayerResultText;

        public GameObject PlayerLineTemplate;

        static TimeOutUI s_Instance;

        void Awake()
        {
            s_Instance = this;

            SingleplayerResultText.text = "";
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // The static reference is cleared only while it still points at this panel, so a panel
            // registered later is not dropped.
            if (s_Instance == this)
                s_Instance = null;
        }

        public static void Show()
        {
            s_Instance.gameObject.SetActive(true);

            if (!PhotonNetwork.offlineMode)
            {
                var playerList = FindObjectOfType<PlayerList>();
                playerList.FillList(s_Instance.PlayerLineTemplate, out int myRank);

                AudioSource.PlayClipAtPoint(myRank == 0 ? s_Instance.WinSound : s_Instance.LoseSound, Camera.main.transform.position);
            }
            else
            {
                var score = SuckProgressBar.Value * 100;
                var bestScore = PlayerPrefs.GetFloat("bestScoreSingle", 0f);

                if (score > bestScore)
                {
                    bestScore = score;

                    PlayerPrefs.SetFloat("bestScoreSingle", bestScore);
                    PlayerPrefs.Save();
                }

                s_Instance.SingleplayerResultText.text = $"Score: {score.ToString("F2")} %\nBest score: {bestScore.ToString("F2")} %";
            }

            Destroy(s_Instance.PlayerLineTemplate); // No longer needed, destroy
        }
    }
}
