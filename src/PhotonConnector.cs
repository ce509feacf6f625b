/*
 * Connects to Photon, places the player in a room, then loads the room's level additively. Online
 * it waits for the connection and the lobby, then joins a random room limited by the player count.
 * If the join fails it creates a room whose "level" property names a random scene, so everyone who
 * joins later loads the same one. Offline it creates a local room and picks a level itself.
 * Connection failures load the ConnectionFailure scene, and destroying the component leaves the
 * room and disconnects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace IOGame
{
    public class PhotonConnector : Photon.MonoBehaviour
    {
        public GameObject ConnectingPanel;

        private IEnumerator Start()
        {
            // In offline mode no connection is started; the loop below still waits for
            // PhotonNetwork.connected.
            if (!PhotonNetwork.offlineMode)
            {
                PhotonNetwork.ConnectUsingSettings("test");
            }
            Debug.Log("connecting");
            while (!PhotonNetwork.connected)
            {
                yield return null;
            }
            Debug.Log("connected");
            if (!PhotonNetwork.offlineMode)
            {
                while (!PhotonNetwork.insideLobby)
                {
                    yield return null;
                }
                Debug.Log("in lobby");

                // The count filters rooms by max players and must match MaxPlayers in CreateRoom.
                PhotonNetwork.JoinRandomRoom(null, GameManager.MaxPlayerCount);
            }
            else
            {
                PhotonNetwork.CreateRoom("Offline");
            }

            while (!PhotonNetwork.inRoom)
            {
                yield return null;
            }

            string sceneToLoad;
            if (!PhotonNetwork.offlineMode)
            {
                // Online, the level comes from the room properties set by whichever client created
                // the room in CreateRoom.
                sceneToLoad = (string) PhotonNetwork.room.CustomProperties["level"];
            }
            else
            {
                sceneToLoad = GetRandomLevelName();
            }
            // Additive loading keeps this scene and this component alive alongside the level.
            SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Additive);
            Debug.Log("in room");
        }

        /// <summary>
        /// PUN calls these handlers by name for failures before and after connecting.
        /// </summary>
        public void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            ConnectionFailure();
        }

        public void OnConnectionFail(DisconnectCause cause)
        {
            ConnectionFailure();
        }

        private static void ConnectionFailure()
        {
            SceneManager.LoadScene("ConnectionFailure");
        }

        public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Debug.Log("random join failed");
            // No room matched, so this client creates one and becomes its first player.
            CreateRoom();
        }

        private void OnDestroy()
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom();
            }

            if (PhotonNetwork.connected || PhotonNetwork.connecting)
            {
                PhotonNetwork.Disconnect();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Fires on both pause and resume; only a pause returns to the menu.
            if (pauseStatus)
                SceneManager.LoadScene("Menu");
        }

        private static void CreateRoom()
        {
            Debug.Log("creating room");
            string sceneToLoad = GetRandomLevelName();
            var props = new ExitGames.Client.Photon.Hashtable();
            props.Add("level", sceneToLoad);
            PhotonNetwork.CreateRoom(null, new RoomOptions {MaxPlayers = GameManager.MaxPlayerCount, CustomRoomProperties = props}, null);
        }

        private static string GetRandomLevelName()
        {
            var settings = Resources.Load<LevelSettings>("LevelSettings");
            // Random.Range with ints excludes the upper bound, so any index in the array can be
            // chosen.
            return settings.SceneNames[Random.Range(0, settings.SceneNames.Length)];
        }
    }
}
