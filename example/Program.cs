// The start: plays the game as a player does. It loads the Menu, presses Singleplayer or
// Multiplayer, steers with a fixed pattern of drags until the end screen, and prints what the
// screen shows, with the simulated time.
using System;
using System.Linq;
using IOGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "single";
            if (mode != "single" && mode != "multi")
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- single|multi");
                return 2;
            }
            Game.Setup();
            Text.Written += Print;
            SceneManager.LoadScene("Menu");
            Engine.Frame();
            Dropdown quality = Object.FindObjectOfType<Options>().QualityDropdown;
            Say("MENU", $"nickname \"{Object.FindObjectOfType<InputField>().text}\", volume {Object.FindObjectOfType<Slider>().value:F2}, " +
                $"quality {quality.options[quality.value].text}, skin {SkinSelection.SelectedSkinId}");
            Press(mode == "single" ? "Singleplayer" : "Multiplayer");
            var finger = new Finger();
            float nextReport = 0;
            while (Object.FindObjectOfType<TimeOutUI>() == null)
            {
                if (Application.loadedLevelName == "ConnectionFailure" || Time.time > 300)
                {
                    Console.Error.WriteLine($"no end screen: scene {Application.loadedLevelName}");
                    return 1;
                }
                finger.Move();
                Engine.Frame();
                if (GameManager.GameStarted && Time.time >= nextReport)
                {
                    Report();
                    nextReport = Time.time + 10;
                }
            }
            TimeOutUI end = Object.FindObjectOfType<TimeOutUI>();
            if (PhotonNetwork.offlineMode)
                Say("END", end.SingleplayerResultText.text.Replace("\n", " | "));
            foreach (Transform line in end.transform.Cast<Transform>().Where(l => l.gameObject.name == "PlayerLine(Clone)"))
                Say("END", string.Join(" ", line.GetComponentsInChildren<Text>().Select(t => t.text)));
            if (!PhotonNetwork.offlineMode)
                Say("END", "sound: " + AudioSource.Played.Last(c => c == Game.WinSound || c == Game.LoseSound).name);
            return 0;
        }

        public static void Press(string button) =>
            Object.FindObjectsOfType<Button>().First(b => b.gameObject.name == button).onClick.Invoke();

        static void Say(string what, string text) => Console.WriteLine($"[{Time.time,7:F2}] {what}: {text}");

        static void Print(Text text)
        {
            string what = text.GetComponentInParent<MessageUI>() ? "MESSAGE" : text.GetComponentInParent<ScoreUI>() ? "SCORE"
                : text.GetComponentInParent<TimeUI>() ? "TIMER" : text.GetComponentInParent<SearchingForPlayersUI>() ? "SEARCHING" : null;
            if (what != null && text.text != "" && (what != "TIMER" || text.text.EndsWith("0")))
                Say(what, text.text);
        }

        static void Report()
        {
            if (PhotonNetwork.offlineMode)
                Say("PROGRESS", Object.FindObjectOfType<SuckProgressBar>().Text.text);
            else if (PlayerList.Instance != null)
                foreach (GameObject line in PlayerList.Instance.ScoreLines.Where(l => l.activeSelf))
                    Say("LEADERBOARD", string.Join(" ", line.GetComponentsInChildren<Text>().Select(t => t.text)));
        }
    }

    /// <summary>The player's finger: from the go it drags the TouchControls in a fixed pattern that sweeps the level row by row.</summary>
    public class Finger
    {
        const float Row = 7.95f;
        float m_Start = -1;

        public void Move()
        {
            var controls = Object.FindObjectOfType<TouchControls>();
            if (controls == null || !GameManager.GameStarted)
                return;
            if (m_Start < 0)
            {
                m_Start = Time.time;
                controls.OnPointerDown(new PointerEventData { pointerId = 1 });
            }
            controls.OnDrag(new PointerEventData { pointerId = 1, position = Axes(Time.time - m_Start) * 100 });
        }

        /// <summary>To the bottom left corner, then rows 6 units apart, right and left, up and down again.</summary>
        static Vector2 Axes(float t)
        {
            if (t < 8)
                return new Vector2(-1, -1);
            if (t < 8.35f)
                return new Vector2(0, 1);
            int row = (int)((t - 8.35f) / Row);
            if (t - 8.35f - row * Row < 7.5f)
                return new Vector2(row % 2 == 0 ? 1 : -1, 0);
            return new Vector2(0, row / 15 % 2 == 0 ? 0.95f : -0.95f);
        }
    }
}
