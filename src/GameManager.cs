/*
 * Runs one timed match from room entry to the end screen. Start clears the shared Disabled flags,
 * waits for the room and network clock, and shows a player search. Meanwhile the master client
 * closes the room, then fills the free slots up to eight with AI once every player's UFO exists.
 * The master publishes a start time in room property "st", which every client reads to run the
 * same countdown before enabling movement and AI for 120 seconds. GameStarted and TimeToEnd are
 * static so other components can poll them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace IOGame
{
	public class GameManager : MonoBehaviour
	{
		public const int MaxPlayerCount = 8;

		public AudioClip GetReadySound;

		public AudioClip GoSound;

		private GameObject m_LocalPlayer;

		public static bool GameStarted { get; private set; }

		public static float TimeToEnd { get; private set; }

		public static string RandomName()
		{
			return "Guest" + UnityEngine.Random.Range(0, 10000);
		}

		private IEnumerator Start()
		{
			Options.Init();
			UfoSync.Init();
			// The Disabled flags are static and stay set after a finished match, so they are
			// cleared before a new one.
			SetGameDisabled(false);
			GameStarted = false;
			SearchingForPlayersUI searchingForPlayers = UnityEngine.Object.FindObjectOfType<SearchingForPlayersUI>();
			searchingForPlayers.gameObject.SetActive(false);
			TimeToEnd = 120f;
			while (!PhotonNetwork.inRoom)
			{
				yield return null;
			}
			while (PhotonNetwork.time == 0.0)
			{
				yield return null;
			}
			PhotonNetwork.playerName = Options.NickName;
			double enterTime = PhotonNetwork.time;
			searchingForPlayers.gameObject.SetActive(true);
			searchingForPlayers.StartCounting(10f);
			if (!PhotonNetwork.offlineMode)
			{
				// Online only: loops until the room closes. Only the master closes it, either 10 s
				// after its own entry or once 8 players are in.
				while (PhotonNetwork.room == null || PhotonNetwork.room.IsOpen)
				{
					if (PhotonNetwork.room != null && PhotonNetwork.isMasterClient)
					{
						if (PhotonNetwork.time > enterTime + 10.0)
						{
							PhotonNetwork.room.IsOpen = false;
						}
						if (PhotonNetwork.playerList.Length == MaxPlayerCount)
						{
							PhotonNetwork.room.IsOpen = false;
						}
					}
					yield return null;
				}
			}
			searchingForPlayers.gameObject.SetActive(value: false);
			Vector3 point = UnityEngine.Random.insideUnitSphere * 10f;
			point.y = 0f;
			m_LocalPlayer = SpawnLocalPlayer(point);
			if (!PhotonNetwork.offlineMode)
			{
				// Each client spawns its own UFO; this waits until UfoSync counts one per player.
				while (UfoSync.UfoCount < PhotonNetwork.playerList.Length)
				{
					yield return null;
				}
			}
			List<GameObject> ais = new List<GameObject>();
			if (!PhotonNetwork.offlineMode)
			{
				// The master adds one disabled AI per frame until 8 UFOs exist, while other
				// clients only wait. Only the master's list fills, so only the master enables AIs
				// at the start.
				while (UfoSync.UfoCount < MaxPlayerCount)
				{
					if (PhotonNetwork.isMasterClient)
					{
						point = UnityEngine.Random.insideUnitSphere * 10f;
						point.y = 0f;
						ais.Add(SpawnAI(point, RandomName(), UnityEngine.Random.Range(int.MinValue, int.MaxValue), enabled: false));
					}
					yield return null;
				}
			}
			// The room property is shared, so once the master sets it every client reads the same
			// start time.
			while (!PhotonNetwork.room.CustomProperties.ContainsKey("st"))
			{
				if (PhotonNetwork.isMasterClient)
				{
					PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "st", PhotonNetwork.time + 5.0 } });
				}
				yield return null;
			}
			double startTime = (double)PhotonNetwork.room.CustomProperties["st"];
			float lastSecondsToStart = float.MaxValue;
			AudioSource.PlayClipAtPoint(GetReadySound, Vector3.zero);
			while (PhotonNetwork.time < startTime)
			{
				// Rounded up, so 4.2 s left shows 5; the message appears only when that whole
				// second changes.
				int secondsToStart = Mathf.CeilToInt((float)(startTime - PhotonNetwork.time));
				if (secondsToStart != lastSecondsToStart)
				{
					Debug.Log(secondsToStart);
					MessageUI.ShowText($"GAME STARTS IN {secondsToStart}", 1f);
				}
				lastSecondsToStart = secondsToStart;
				yield return null;
			}
			AudioSource.PlayClipAtPoint(GoSound, Vector3.zero);
			m_LocalPlayer.GetComponent<UfoMovement>().enabled = true;
			GameStarted = true;
			foreach (GameObject ai in ais)
			{
				ai.GetComponent<UfoAI>().enabled = true;
			}
			double endTime = startTime + 120.0;
			float lastTimeToEnd = float.MaxValue;
			while (PhotonNetwork.time < endTime)
			{
				TimeToEnd = (float)(endTime - PhotonNetwork.time);
				// The else-if lets at most one warning fire per frame; each fires when TimeToEnd
				// first drops below its threshold.
				if (TimeToEnd < 60f && lastTimeToEnd >= 60f)
				{
					MessageUI.ShowText("ONE MINUTE LEFT", 3f);
				}
				else if (TimeToEnd < 10f && lastTimeToEnd >= 10f)
				{
					MessageUI.ShowText("10 SECONDS LEFT", 3f);
				}
				lastTimeToEnd = TimeToEnd;
				yield return null;
			}
			SetGameDisabled(true);
			TimeOutUI.Show();
			Human.DestroyAll();
			// Zero marks the match as over, which ScheduleRespawn checks.
			TimeToEnd = 0f;
		}

		private static GameObject SpawnLocalPlayer(Vector3 point, bool enabled = false)
		{
			GameObject player = PhotonNetwork.Instantiate("Player", point, Quaternion.identity, 0, new object[1] { SkinSelection.SelectedSkinId });
			player.tag = "LocalPlayer";
			// A true argument turns the component off and then on again.
			player.GetComponent<UfoMovement>().enabled = false;
			player.GetComponent<UfoMovement>().enabled = enabled;
			player.GetComponent<UfoScore>().IsLocal = true;
			return player;
		}

		private static GameObject SpawnAI(Vector3 position, string nick, int id, bool enabled)
		{
			int skinIdForAI = SkinSelection.GetSkinIdForAI(nick);
			// Created as a scene object and given the nick, the id and a skin derived from the
			// nick as instantiation data.
			GameObject ai = PhotonNetwork.InstantiateSceneObject("Player", position, Quaternion.identity, 0, new object[3] { nick, id, skinIdForAI });
			ai.GetComponent<UfoMovement>().enabled = false;
			ai.GetComponent<UfoVisibility>().enabled = false;
			ai.GetComponent<UfoAI>().enabled = enabled;
			return ai;
		}

		/// <summary>
		/// Ignored once the match has ended. Otherwise the UFO reappears after the delay at a
		/// random ground point within 60 units of the origin, keeping its score and kill count.
		/// </summary>
		public void ScheduleRespawn(string nick, int id, bool isAI, int score, int killCount, float delay)
		{
			if (TimeToEnd != 0f)
			{
				Vector3 position = UnityEngine.Random.insideUnitSphere * 60f;
				position.y = 0f;
				StartCoroutine(WaitAndSpawnCoroutine(delay, position, nick, id, isAI, score, killCount));
			}
		}

		private IEnumerator WaitAndSpawnCoroutine(float delay, Vector3 position, string nick, int id, bool isAI, int score, int killCount)
		{
			yield return new WaitForSeconds(delay);
			GameObject ufo;
			if (isAI)
			{
				ufo = SpawnAI(position, nick, id, enabled: true);
			}
			else
			{
				// A respawned local player replaces the stored reference.
				ufo = (m_LocalPlayer = SpawnLocalPlayer(position, enabled: true));
			}
			ufo.GetComponent<UfoScore>().KillCount = killCount;
			ufo.GetComponent<UfoScore>().Score = score;
		}

		private static void SetGameDisabled(bool disabled)
		{
			ObjectSucking.Disabled = disabled;
			UfoSync.Disabled = disabled;
			UfoAI.Disabled = disabled;
			UfoMovement.Disabled = disabled;
			CarManager.Disabled = disabled;
			UfoDeathHandler.Disabled = disabled;
		}
	}
}
