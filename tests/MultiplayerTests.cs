// Multiplayer jobs against the stand-in server, through the example's scenes: the match, kills and
// respawns, the AI, the leaderboard and connection failures.
using System.Linq;
using Example;
using IOGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MultiplayerTests
    {
        [Fact]
        public void MultiplayerMatchFillsTheRoomWithAiAndEndsWithARankedList()
        {
            Play.Match(online: true);
            Assert.False(PhotonNetwork.room.IsOpen);
            Assert.Equal(Game.Level, PhotonNetwork.room.CustomProperties["level"]);
            Assert.True(PhotonNetwork.room.CustomProperties["st"] is double);
            Assert.Equal(Enumerable.Range(1, 8).Select(n => $"SEARCHING FOR PLAYERS ({n}/8)"), Play.Shown.Where(s => s.StartsWith("SEARCHING")));
            Assert.Equal(8, UfoSync.UfoCount);
            Assert.Equal(7, Play.Ais.Length);
            Assert.False(Play.Find<Transform>("Canvas").Find("SingleplayerOnly").gameObject.activeSelf);

            TimeOutUI end = Play.ToEnd(new Finger());

            Text[][] lines = end.transform.Cast<Transform>().Where(l => l.gameObject.name == "PlayerLine(Clone)")
                .Select(l => l.GetComponentsInChildren<Text>()).ToArray();
            Assert.Equal(8, lines.Length);
            Assert.Single(lines, l => l[0].text.EndsWith("*"));
            Assert.Equal(lines.Select(l => int.Parse(l[1].text)).OrderByDescending(s => s), lines.Select(l => int.Parse(l[1].text)));
            bool won = lines[0][0].text.EndsWith("*");
            Assert.Contains(won ? Game.WinSound : Game.LoseSound, AudioSource.Played);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASaucerWhollyInsideABiggerOneIsKilledAndComesBackWithItsScore()
        {
            GameObject me = Play.Match(online: true);
            UfoSync victim = Play.Ais[0];
            victim.GetComponent<UfoScore>().Score = 30;
            Color colour = victim.Color;
            me.transform.position = new Vector3(45, me.transform.position.y, 45);
            victim.transform.position = me.transform.position;
            me.GetComponent<ObjectSucking>().Radius = 7;
            int score = me.GetComponent<UfoScore>().Score;

            Engine.Frame();

            Assert.True(victim == null);
            Assert.True(me.GetComponent<UfoScore>().Score >= score + 50);
            Assert.Contains($"You killed {victim.Nick}", Play.Shown);
            Assert.Contains($"Kills: {me.GetComponent<UfoScore>().KillCount}", Play.Shown);
            Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.gameObject.name == "CarExplosion(Clone)");
            Engine.Run(2.9f);
            Assert.DoesNotContain(Object.FindObjectsOfType<UfoSync>(), u => u.Nick == victim.Nick);
            Engine.Run(0.2f);
            UfoSync back = Object.FindObjectsOfType<UfoSync>().Single(u => u.Nick == victim.Nick);
            Assert.True(back.GetComponent<UfoScore>().Score >= 30);
            Assert.Equal(colour, back.Color);

            UfoSync killer = Play.Ais[0];
            killer.GetComponent<ObjectSucking>().Radius = 7;
            me.transform.position = killer.transform.position;
            Engine.Frame();
            Assert.Contains($"YOU WERE KILLED BY {killer.Nick}", Play.Shown);
            Engine.Run(3.1f);
            Assert.True(Play.Local.GetComponent<UfoMovement>().enabled);
        }

        [Fact]
        public void ADeadSaucerIsKilledOnceAndNoneComesBackAfterTheEnd()
        {
            Play.Match(online: true);
            var death = Play.Ais[0].GetComponent<UfoDeathHandler>();
            Assert.True(death.Kill("A"));
            Assert.False(death.Kill("B"));

            Play.ToEnd();
            UfoSync late = Play.Ais[0];
            late.GetComponent<UfoDeathHandler>().Kill("C");
            Engine.Run(4);
            Assert.DoesNotContain(Object.FindObjectsOfType<UfoSync>(), u => u.Nick == late.Nick);
        }

        [Fact]
        public void AiHeadsForTheNearestSmallObjectAndSkipsPeopleMovingCarsAndBigObjects()
        {
            Play.Match(online: true);
            UfoSync ai = Play.Ais[0];
            foreach (UfoSync other in Play.Ais.Where(a => a != ai))
                other.gameObject.SetActive(false);
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.gameObject.layer == Play.Pickable))
                Object.Destroy(c.gameObject);
            Engine.Frame();
            var at = new Vector3(30, 0, -20);
            ai.transform.position = new Vector3(at.x, ai.transform.position.y, at.z);
            GameObject person = Play.Box(at + new Vector3(-4, 0, -4), tag: "Human");
            GameObject big = Play.Box(at + new Vector3(4, 0, -4), 6);
            Car car = Object.Instantiate(Game.CarPrefab.GetComponent<Car>());
            car.FollowPath(Object.FindObjectsOfType<Path>().First(p => !p.IsHumanPath));
            car.enabled = true;
            GameObject small = Play.Box(at + new Vector3(5, 0, 5));

            Vector3 target = small.transform.position;

            Assert.True(Engine.Run(20, () => small.layer == 0));
            Assert.InRange((ai.transform.position - target - new Vector3(0, ai.transform.position.y, 0)).magnitude, 0, 2);
            Assert.Equal(Play.Pickable, person.layer);
            Assert.Equal(Play.Pickable, big.layer);
        }

        [Fact]
        public void LeaderboardShowsTheTopThreeAndTheLocalRankBelowThem()
        {
            GameObject me = Play.Match(online: true);
            UfoSync[] ais = Play.Ais;
            for (int i = 0; i < ais.Length; i++)
                ais[i].GetComponent<UfoScore>().Score = 1000 * (i + 1);
            me.GetComponent<UfoScore>().Score = 0;
            PlayerList list = PlayerList.Instance;
            Engine.Run(1.1f);

            Text[] top = list.ScoreLines[0].GetComponentsInChildren<Text>();
            Assert.Equal($"1. {ais[6].Nick}", top[0].text);
            Assert.Equal(ais[6].Color, top[0].color);
            Assert.Equal($"3. {ais[4].Nick}", list.ScoreLines[2].GetComponentsInChildren<Text>()[0].text);
            Assert.True(list.ScoreLines[3].activeSelf);
            Assert.Equal($"8. {me.GetComponent<UfoSync>().Nick}", list.ScoreLines[3].GetComponentsInChildren<Text>()[0].text);

            me.GetComponent<UfoScore>().Score = 10000;
            Engine.Run(1.1f);
            Assert.Equal($"1. {me.GetComponent<UfoSync>().Nick}", list.ScoreLines[0].GetComponentsInChildren<Text>()[0].text);
            Assert.Equal("10000", list.ScoreLines[0].GetComponentsInChildren<Text>()[1].text);
            Assert.False(list.ScoreLines[3].activeSelf);
        }

        [Fact]
        public void AnUnreachableServerOrALostConnectionLoadsConnectionFailure()
        {
            Play.Menu();
            PhotonServer.Reachable = false;
            Program.Press("Multiplayer");
            Engine.Run(1);
            Assert.Equal("ConnectionFailure", Application.loadedLevelName);

            Play.Match(online: true);
            PhotonServer.Reachable = false;
            Engine.Run(1);
            Assert.Equal("ConnectionFailure", Application.loadedLevelName);
            Assert.False(PhotonNetwork.inRoom);
            Assert.Null(Play.Local);
        }

        [Fact]
        public void ANinthSaucerIsRemovedByItsOwnerAndNotRespawned()
        {
            Play.Match(online: true);
            var most = new GameObject("MostSaucers", typeof(MostSaucers)).GetComponent<MostSaucers>();
            PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity, 0, new object[] { 0 });
            Engine.Frame();
            Assert.Equal(8, Object.FindObjectsOfType<UfoSync>().Length);
            Assert.Equal(8, UfoSync.UfoCount);
            most.Count = 0;
            Engine.Run(4);
            Assert.Equal(8, most.Count);

            // One that another client owns is removed by that client; here it gets set up meanwhile.
            var view = Game.PlayerPrefab.GetComponent<PhotonView>();
            view.owner = new PhotonPlayer { ID = 2, NickName = "Remote" };
            view.instantiationData = new object[] { 0 };
            UfoSync remote = Object.Instantiate(Game.PlayerPrefab).GetComponent<UfoSync>();
            view.owner = null;
            view.instantiationData = null;
            Engine.Frame();
            Assert.Equal("Player - Remote", remote.gameObject.name);
            Assert.Equal(9, UfoSync.UfoCount);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The most saucers that stood at once in a frame, before its deferred Destroy.</summary>
        class MostSaucers : MonoBehaviour
        {
            public int Count;
            void LateUpdate() => Count = System.Math.Max(Count, UfoSync.UfoCount);
        }
    }
}
