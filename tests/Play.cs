// Test helpers: a fresh engine, the Menu, and matches started from it as the program starts them.
using System.Collections.Generic;
using System.Linq;
using Example;
using IOGame;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Builds test matches the way the program starts them. Fresh clears the engine, network, saved
    /// prefs, played sounds, ad count and captured HUD text, then runs Game.Setup. Load enters a
    /// scene and runs one frame, and Menu and Match chain these with Start, which presses a menu
    /// button. The static constructor hooks Text.Written once, so Shown gathers HUD text across
    /// tests and only Fresh empties it.
    /// </summary>
    static class Play
    {
        /// <summary>What the HUD wrote: MessageUI, ScoreUI and SearchingForPlayersUI texts.</summary>
        public static readonly List<string> Shown = new List<string>();

        static Play() => Text.Written += t =>
        {
            if (t.GetComponentInParent<MessageUI>() || t.GetComponentInParent<ScoreUI>() || t.GetComponentInParent<SearchingForPlayersUI>())
                Shown.Add(t.text);
        };

        public static void Fresh()
        {
            Engine.Reset();
            PhotonNetwork.Disconnect();
            PhotonServer.Reachable = true;
            // Prefs go to one fixed temp file, which DeleteAll then empties so no test sees an
            // earlier test's saved values.
            PlayerPrefs.FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "iogame-test-prefs.txt");
            PlayerPrefs.DeleteAll();
            AudioSource.Played.Clear();
            Advertisement.ShownCount = 0;
            Shown.Clear();
            // Game.Setup comes after every reset, so it starts from the cleared state.
            Game.Setup();
        }

        public static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        public static void Menu()
        {
            Fresh();
            Load("Menu");
        }

        /// <summary>Presses a start button in the Menu and runs to the go; returns the local saucer.</summary>
        public static GameObject Start(bool online)
        {
            Program.Press(online ? "Multiplayer" : "Singleplayer");
            // The test fails unless Engine.Run, limited to 30, reaches a LocalPlayer whose
            // UfoMovement is enabled.
            Assert.True(Engine.Run(30, () => Local != null && Local.GetComponent<UfoMovement>().enabled));
            return Local;
        }

        public static GameObject Match(bool online)
        {
            Menu();
            return Start(online);
        }

        public static int Pickable => LayerMask.NameToLayer("PickableObjects");

        public static GameObject Local => GameObject.FindGameObjectsWithTag("LocalPlayer").FirstOrDefault();

        public static UfoSync[] Ais => Object.FindObjectsOfType<UfoSync>().Where(u => u.GetComponent<UfoAI>().enabled).ToArray();

        public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.gameObject.name == name);

        /// <summary>Runs to the end screen, the finger sweeping the level when asked.</summary>
        public static TimeOutUI ToEnd(Finger finger = null)
        {
            // Gives up after 4000 frames and then returns null, so callers must check. The finger
            // moves before each frame.
            for (int i = 0; i < 4000 && Object.FindObjectOfType<TimeOutUI>() == null; i++)
            {
                finger?.Move();
                Engine.Frame();
            }
            return Object.FindObjectOfType<TimeOutUI>();
        }

        /// <summary>A small pickable box standing at a point.</summary>
        public static GameObject Box(Vector3 at, float size = 1, string tag = "Untagged")
        {
            var box = new GameObject("TestBox", typeof(BoxCollider));
            // With y scale 1, raising the collider's center by half a unit puts the box between y
            // 0 and 1.
            box.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            box.transform.localScale = new Vector3(size, 1, size);
            // Only the x and z of the point are used, and y is set to 0.
            box.transform.position = new Vector3(at.x, 0, at.z);
            box.tag = tag;
            box.layer = Pickable;
            return box;
        }
    }
}
