/*
 * Sets up and syncs a networked saucer. Awake counts it and reads its nick, id and skin from the
 * instantiation data; a leading string marks an AI saucer, and otherwise the owner supplies the
 * nick and id. The colour is stored per id, so a saucer that comes back with the same id keeps its
 * colour. The owner streams position and score, and other clients ease toward the received
 * position in Update. OnDestroy asks GameManager to respawn the owner's saucer and lowers the
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IOGame
{
    public class UfoSync : Photon.MonoBehaviour
    {
        public Material[] Materials;

        public static bool Disabled;

        bool m_IsAI;
        int m_Id;
        UfoScore m_Score;

        /// <summary>
        /// Maps ids to colours so that a saucer respawned with the same id reuses its colour; only
        /// Init empties it.
        /// </summary>
        static Dictionary<int, Color> s_ColorForIds = new Dictionary<int, Color>();

        static readonly Color[] k_Colors = new Color[]
        {
        Color.yellow, Color.red, Color.blue, Color.white, Color.green, Color.magenta, Color.cyan, Color.gray
        };

        public static int UfoCount { get; private set; }

        public static void Init()
        {
            s_ColorForIds.Clear();
        }

        void Awake()
        {
            m_Score = GetComponent<UfoScore>();

            UfoCount++;

            // The count rises before this check, and destroying the extra saucer runs OnDestroy,
            // which lowers the count again.
            if (UfoCount > GameManager.MaxPlayerCount && photonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);

                return;
            }

            m_WasMine = photonView.isMine;

            // AI data is laid out as nick, id, skin id; a player's data holds only the skin id.
            if (photonView.instantiationData != null && photonView.instantiationData.Length > 0 && photonView.instantiationData[0] is string)
            {
                m_IsAI = true;

                Nick = (string)photonView.instantiationData[0];
                m_Id = (int)photonView.instantiationData[1];
                SkinId = (int)photonView.instantiationData[2];
            }
            else
            {
                m_IsAI = false;

                SkinId = (int)photonView.instantiationData[0];

                Nick = photonView.owner.NickName;
                m_Id = photonView.ownerId;
            }

            // For example, the third saucer with an unseen id gets index (3 - 1) % 8 = 2, which is
            // blue.
            if (s_ColorForIds.ContainsKey(m_Id))
                Color = s_ColorForIds[m_Id];
            else
            {
                // Colour comes from the spawn order, wrapping round the table for a ninth saucer
                // that another client owns and removes.
                var colorIndex = (UfoCount - 1) % k_Colors.Length;

                Color = k_Colors[colorIndex];

                s_ColorForIds[m_Id] = Color;
            }

            gameObject.name = "Player - " + Nick;
        }

        public Color Color { get; private set; }
        public string Nick { get; private set; }

        public int Id => m_Id;
        public int SkinId { get; private set; }

        void Start()
        {
            NamePlate.Create(transform.Find("Sphere"), Nick, Color);
        }

        void OnDestroy()
        {
            // Only the owner schedules the respawn, carrying score and kills over after a 3 second
            // delay; a ninth saucer removed in Awake has no nick and is not respawned.
            if (photonView.isMine && Nick != null)
            {
                var gameManager = FindObjectOfType<GameManager>();

                if (gameManager != null)
                    gameManager.ScheduleRespawn(Nick, m_Id, m_IsAI, m_Score.Score, m_Score.KillCount, 3);
            }

            UfoCount--;
        }

        void Update()
        {
            if (Disabled)
                return;

            if (photonView.isMine)
            {
                // When this client owns a saucer it did not own on the previous frame, the
                // saucer's AI is switched on so that this client drives it.
                if (!m_WasMine)
                {
                    GetComponent<UfoAI>().enabled = true;
                }

                m_WasMine = true;
            }
            else
            {
                m_WasMine = false;

                // At 50 fps the factor is 0.02 × 5 = 0.1, so a tenth of the gap to the received
                // position closes each frame.
                transform.position = Vector3.Lerp(transform.position, m_TargetPosition, Time.deltaTime * 5);
            }
        }

        bool m_WasMine;
        double m_LastTimestamp;
        Vector3 m_TargetPosition;

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (Disabled)
                return;

            if (!enabled)
                return;

            if (stream.isWriting)
            {
                var pos = transform.position;

                // Each coordinate is sent in hundredths as a short; for example x = 12.345 becomes
                // 1234 and reads back as 12.34. Only about ±327.67 units fit.
                stream.SendNext((short)(pos.x * 100));
                stream.SendNext((short)(pos.z * 100));

                stream.SendNext(m_Score.Score);

            }
            else
            {
                // Not writing
                if (info.timestamp < m_LastTimestamp)
                    return;

                // Values must be read in the order and types they were written: x, z, then score.
                var x = (short)stream.ReceiveNext() / 100f;
                var z = (short)stream.ReceiveNext() / 100f;

                // Height is not sent; each client keeps its own y, which UfoScore eases to the
                // level height.
                m_TargetPosition = new Vector3(x, transform.position.y, z);

                var score = (int)stream.ReceiveNext();

                m_Score.Score = score;

                m_LastTimestamp = info.timestamp;
            }
        }
    }
}
