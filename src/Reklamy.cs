/*
 * Shows an interstitial ad after scene loads. A single instance keeps its root object across
 * loads, and any later copy destroys its own root. Half a second after each load other than "Menu"
 * and "ConnectionFailure", reklam shows an ad if one is ready. It then blocks further ads until a
 * 30-second timer clears the flag.
 */
using System;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;

public class Reklamy : MonoBehaviour
{
    private bool reklama;

    public string gameId = "YOUR_UNITY_ADS_GAME_ID";

    public static Reklamy instance
    {
        get;
        private set;
    }

    public static Reklamy Instance => Reklamy.instance;

    private void Awake()
    {
        if (Reklamy.instance != null && Reklamy.instance != this)
        {
            // Destroys the duplicate's whole root object, not just this component.
            UnityEngine.Object.Destroy(base.transform.root.gameObject);
            return;
        }
        Reklamy.instance = this;
        UnityEngine.Object.DontDestroyOnLoad(base.transform.root.gameObject);
    }

    public void reklam()
    {
        if (reklama)
        {
            return;
        }
        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            UnityEngine.Advertisements.Advertisement.Show();
            reklama = true;
        }
        // Scheduled on every call that isn't blocked, even when no ad was ready.
        Invoke("ReklamaON", 30f);
    }

    private void ReklamaON()
    {
        reklama = false;
    }

    private void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != "Menu" && Application.loadedLevelName != "ConnectionFailure")
        {
            Invoke("reklam", 0.5f);
        }
    }
}
