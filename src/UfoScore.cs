/*
 * Tracks a saucer's score, kills and level, and applies each level's camera, hover height and suck
 * radius from LevelInfos. Sucking enough objects sends RpcLevelUp to all clients, which advances
 * the level and reloads its data. LateUpdate then eases the camera, height and suck radius toward
 * the new targets each frame. Nick, colour and id are copied from UfoSync in Start, and the saucer
 * is registered with the player list until it is destroyed.
 */
using UnityEngine;

namespace IOGame
{
    public class UfoScore : Photon.MonoBehaviour
    {
        public Levels LevelInfos;

        /// <summary>
        /// ApplyLevel overwrites this quota from the level data, or sets it to int.MaxValue past
        /// the last level so that no further level-up is sent.
        /// </summary>
        int m_ObjectsNeededToLevelUp = 5;
        /// <summary>
        /// Objects sucked since the last level-up; the total on the next field is used only for the
        /// singleplayer progress fraction.
        /// </summary>
        int m_SuckedObjectCount;
        int m_TotalSuckedObjectCount;
        float m_Height;
        Camera m_Camera;
        Vector3 m_CameraOffset;
        UfoMovement m_Movement;
        float m_CameraAngle;
        UfoAI m_AI;
        int m_CurrentLevel;
        ObjectSucking m_Sucking;
        SuckProgressBar m_ProgressBar;
        float m_Radius;
        ScoreUI m_ScoreUI;
        float m_FOV;

        public string Nick { get; private set; }
        public Color Color { get; private set; }
        public int Id { get; private set; }

        public bool IsLocal { get; set; }

        void Awake()
        {
            if (PhotonNetwork.offlineMode)
            {
                m_ProgressBar = FindObjectOfType<SuckProgressBar>();
            }

            m_Sucking = GetComponent<ObjectSucking>();
            m_AI = GetComponent<UfoAI>();
            m_Movement = GetComponent<UfoMovement>();
            m_Camera = Camera.main;
            m_ScoreUI = FindObjectOfType<ScoreUI>();
        }

        void Start()
        {
            Nick = GetComponent<UfoSync>().Nick;
            Color = GetComponent<UfoSync>().Color;
            Id = GetComponent<UfoSync>().Id;

            var list = PlayerList.Instance;

            if (list != null)
                list.RegisterUfo(this);

            ApplyLevel();

            if (IsLocal && m_ScoreUI)
                m_ScoreUI.UpdateKillCount(KillCount);
        }

        public void OnObjectSucked()
        {
            // Once this count reaches the level's quota, an RPC to all clients raises the level on
            // every copy of this saucer; only LevelUp resets the count.
            m_SuckedObjectCount++;

            // Int Random.Range excludes its upper bound, so an AI saucer gains 5 or 6 points here,
            // while the player's branch gains 1 to 4.
            if (m_AI.enabled)
                Score += Random.Range(5, 7); // We don't gain as much score, just so that the player has an ability to come and get us
            // Local
            else
            {
                m_TotalSuckedObjectCount++;

                if (m_ProgressBar)
                {
                    // Progress is the player's total over the level's object count; for example 30
                    // of 200 gives 0.15, shown as 15.00 %.
                    var fill = (float)m_TotalSuckedObjectCount / LevelInfos.TotalObjecCount;
                    m_ProgressBar.SetProgress01(fill);
                }

                var score = Random.Range(1, 5);
                Score += score;

                if (m_ScoreUI)
                    m_ScoreUI.OnScore(score);
            }

            // Common
            if (m_SuckedObjectCount >= m_ObjectsNeededToLevelUp)
                photonView.RPC("RpcLevelUp", PhotonTargets.All);
        }

        public void OnKill(string killed)
        {
            // A kill adds 50 points to any saucer; only the local one shows the message and
            // updates the kill count.
            Score += 50;

            if (IsLocal)
            {
                MessageUI.ShowText($"You killed {killed}", 1);

                KillCount++;

                if (m_ScoreUI)
                {
                    m_ScoreUI.OnScore(50);
                    m_ScoreUI.UpdateKillCount(KillCount);
                }
            }
        }

        public int Score { get; set; }
        public int KillCount { get; set; }

        public int Level
        {
            set { m_CurrentLevel = value; }
        }

        void OnDestroy()
        {
            var list = PlayerList.Instance;

            if (list != null)
                list.UnregisterUfo(this);
        }

        void Update()
        {
        }

        [PunRPC]
        void RpcLevelUp()
        {
            LevelUp();
        }

        void LevelUp()
        {
            m_CurrentLevel++;
            m_SuckedObjectCount = 0;

            ApplyLevel();
        }

        void ApplyLevel()
        {
            // Past the last entry, only the quota changes; the offsets, height and radius keep
            // their final values.
            if (m_CurrentLevel >= LevelInfos.Data.Length)
            {
                // Max level reached
                m_ObjectsNeededToLevelUp = int.MaxValue;
                return;
            }

            var level = LevelInfos.Data[m_CurrentLevel];

            m_ObjectsNeededToLevelUp = level.ObjectsToLevelUp;
            m_CameraOffset = level.CameraOffset;
            m_CameraAngle = level.CameraAngle;
            m_Radius = level.Radius;
            m_Height = level.Height;

            // Only the local saucer takes the FOV, since only that one sets the camera in
            // LateUpdate.
            if (IsLocal)
            {
                if (m_CurrentLevel > 0)
                    MessageUI.ShowText("Level Up", 1);

                m_FOV = level.CameraFOV;
            }

            // On Start
            if (m_CurrentLevel == 0)
            {
                // At level 0 the height, camera and suck radius are set at once instead of being
                // eased, so the saucer starts in place.
                var position = transform.position;
                position.y = m_Height;
                transform.position = position;

                m_Movement.CameraOffset = m_CameraOffset;

                if (IsLocal)
                {
                    m_Camera.transform.rotation = Quaternion.Euler(m_CameraAngle, 0, 0);

                    GetComponent<UfoMovement>().UpdateCameraPosition();
                }

                m_Sucking.Radius = m_Radius;
            }
        }

        void LateUpdate()
        {
            if (IsLocal)
            {
                // Lerping by Time.deltaTime closes part of the remaining gap each frame; at 60 fps
                // that is about 1/60 of it.
                m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, m_FOV, Time.deltaTime);

                // The camera turns toward the level's angle by at most 5 degrees per second.
                m_Camera.transform.rotation = Quaternion.RotateTowards(m_Camera.transform.rotation, Quaternion.Euler(m_CameraAngle, 0, 0), Time.deltaTime * 5);
                m_Movement.CameraOffset = Vector3.Lerp(m_Movement.CameraOffset, m_CameraOffset, Time.deltaTime * 5);
            }

            var position = transform.position;
            position.y = m_Height;
            transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * 5);

            m_Sucking.Radius = Mathf.Lerp(m_Sucking.Radius, m_Radius, Time.deltaTime);
        }
    }
}
