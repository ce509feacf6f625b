// Singleplayer jobs, through the example's scenes: the match, steering, sucking, levelling up,
// traffic, pedestrians and the HUD.
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using IOGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SingleplayerTests
    {
        [Fact]
        public void SingleplayerMatchCountsDownPlaysTwoMinutesAndKeepsTheBestScore()
        {
            Play.Match(online: false);
            float go = Time.time;
            Assert.Equal("Offline", PhotonNetwork.room.Name);
            Assert.Equal(Game.Level, Application.loadedLevelName);

            TimeOutUI end = Play.ToEnd(new Finger());

            Assert.InRange(Time.time - go, 119.9f, 120.2f);
            Assert.Equal(new[] { "GAME STARTS IN 5", "GAME STARTS IN 4", "GAME STARTS IN 3", "GAME STARTS IN 2", "GAME STARTS IN 1" },
                Play.Shown.Where(s => s.StartsWith("GAME")));
            Assert.Contains("ONE MINUTE LEFT", Play.Shown);
            Assert.Contains("10 SECONDS LEFT", Play.Shown);
            // The score shows two decimals. Because no better score is stored, it also becomes the
            // best score and is saved under "bestScoreSingle" with the same two-decimal text.
            Match result = Regex.Match(end.SingleplayerResultText.text, @"^Score: (\d+\.\d\d) %\nBest score: (\d+\.\d\d) %$");
            Assert.True(result.Success, end.SingleplayerResultText.text);
            Assert.True(float.Parse(result.Groups[1].Value) > 0);
            Assert.Equal(result.Groups[1].Value, result.Groups[2].Value);
            Assert.Equal(result.Groups[1].Value, PlayerPrefs.GetFloat("bestScoreSingle").ToString("F2"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALowerScoreLeavesTheKeptBestScore()
        {
            Play.Match(online: false);
            PlayerPrefs.SetFloat("bestScoreSingle", 50);
            Object.FindObjectOfType<SuckProgressBar>().SetProgress01(0.25f);

            TimeOutUI.Show();

            Assert.Equal("Score: 25.00 %\nBest score: 50.00 %", Play.Find<Text>("Result").text);
            Assert.Equal(50, PlayerPrefs.GetFloat("bestScoreSingle"));
        }

        [Fact]
        public void DragsSteerTheSaucerInsideTheBoundsWithTheCameraFollowing()
        {
            GameObject ufo = Play.Match(online: false);
            var touch = Object.FindObjectOfType<TouchControls>();
            Vector3 start = ufo.transform.position;
            touch.OnPointerDown(new PointerEventData { pointerId = 1 });
            touch.OnDrag(new PointerEventData { pointerId = 1, position = new Vector2(500, 0) });

            Engine.Run(1);
            Assert.Equal(14, ufo.transform.position.x - start.x, 1);
            Assert.Equal(start.z, ufo.transform.position.z, 2);
            Assert.Equal(ufo.transform.position + ufo.GetComponent<UfoMovement>().CameraOffset, Camera.main.transform.position);

            touch.OnDrag(new PointerEventData { pointerId = 1, position = new Vector2(-500, 0) });
            // Ten seconds at full stick to the left would cover far more than the distance to the
            // edge. The expected stop at x=-50 is where the bounds hold it.
            Engine.Run(10);
            Assert.Equal(-50, ufo.transform.position.x);
        }

        [Fact]
        public void ObjectsWhollyInsideTheRadiusAreSuckedAndScoredAndPartlyCoveredOnesShake()
        {
            GameObject ufo = Play.Match(online: false);
            ufo.transform.position = new Vector3(0, ufo.transform.position.y, 0);
            Engine.Frame();
            var score = ufo.GetComponent<UfoScore>();
            int before = score.Score;
            GameObject box = Play.Box(new Vector3(0.5f, 0, 0));
            GameObject wide = Play.Box(new Vector3(1, 0, 0), 6);
            Human human = Object.FindObjectsOfType<Human>().First();
            human.transform.position = new Vector3(-0.5f, 0, 0.5f);
            Car car = Object.Instantiate(Game.CarPrefab.GetComponent<Car>());
            car.FollowPath(Object.FindObjectsOfType<Path>().First(p => !p.IsHumanPath));
            car.transform.position = new Vector3(0, 0, -0.5f);
            car.transform.localScale = Vector3.one;

            Engine.Run(1.1f);

            // The sucked box leaves the Pickable layer and rises. The wide box stays pickable but
            // is moved off x=1 by the shake.
            Assert.Equal(0, box.layer);
            Assert.True(box.transform.position.y > 0);
            Assert.Equal(Play.Pickable, wide.layer);
            Assert.NotEqual(1, wide.transform.position.x);
            Assert.False(human.enabled);
            Assert.False(car.enabled);
            // Three things are sucked: the box, the human and the car. Each shows one "+N" popup
            // with N from 1 to 4, so the score rises by 3 to 12. Each also adds one object's share
            // to the progress bar.
            Assert.InRange(score.Score - before, 3, 12);
            Assert.Equal(3, Play.Shown.Count(s => Regex.IsMatch(s, @"^\+[1-4]$")));
            Assert.Equal(3f / Game.Levels.TotalObjecCount, SuckProgressBar.Value);
        }

        [Fact]
        public void LevelUpsEaseToTheNextLevelAndStopAtTheLast()
        {
            GameObject ufo = Play.Match(online: false);
            var score = ufo.GetComponent<UfoScore>();
            var sucking = ufo.GetComponent<ObjectSucking>();
            Levels.LevelInfo[] levels = Game.Levels.Data;
            Play.Shown.Clear();

            for (int i = 0; i < levels[0].ObjectsToLevelUp; i++)
                score.OnObjectSucked();
            Assert.Equal("Level Up", Play.Shown.Last());
            Engine.Run(8);
            Assert.Equal(levels[1].Radius, sucking.Radius, 1);
            Assert.Equal(levels[1].Height, ufo.transform.position.y, 1);
            Assert.Equal(levels[1].CameraFOV, Camera.main.fieldOfView, 0);

            // Five hundred objects are expected to reach the last level. There is one "Level Up"
            // per step after the first level and none past the last, and the radius ends at the
            // last level's value.
            for (int i = 0; i < 500; i++)
                score.OnObjectSucked();
            Engine.Run(10);
            Assert.Equal(levels.Length - 1, Play.Shown.Count(s => s == "Level Up"));
            Assert.Equal(levels[levels.Length - 1].Radius, sucking.Radius, 1);
        }

        [Fact]
        public void CarsComeEachSecondFollowTheirPathStopBehindACarAndLeaveAtTheEnd()
        {
            Play.Match(online: false);
            var seen = new System.Collections.Generic.HashSet<Car>();
            Path path = Object.FindObjectsOfType<Path>().First(p => !p.IsHumanPath && p.Waypoints.Length == 4);
            Car blocker = Object.Instantiate(Game.CarPrefab.GetComponent<Car>());
            blocker.transform.position = path.Waypoints[0].position + new Vector3(8, 0, 0);
            Car follower = Object.Instantiate(Game.CarPrefab.GetComponent<Car>());
            follower.FollowPath(path);
            Engine.Run(0.5f);
            float stop = follower.transform.position.x;
            Engine.Run(0.5f);
            Assert.Equal(stop, follower.transform.position.x);
            Assert.InRange(stop, path.Waypoints[0].position.x, blocker.transform.position.x - 5);
            Object.Destroy(blocker.gameObject);

            // Cars present before this loop are left out, so only new spawns are collected. The 9
            // to 11 range allows one spawn either way around ten.
            Car[] before = Object.FindObjectsOfType<Car>();
            for (int i = 0; i < 200; i++)
            {
                Engine.Frame();
                seen.UnionWith(Object.FindObjectsOfType<Car>().Except(before));
            }

            Assert.InRange(seen.Count, 9, 11);
            // The first car spawned must have reached its path's end and been destroyed, so it now
            // compares equal to null. Live spawns are all on the z=-48 or z=48 rows.
            Car first = seen.First();
            Assert.True(first == null);
            Assert.All(seen.Where(c => c), c => Assert.Contains(c.transform.position.z, new[] { -48f, 48f }));
            Play.ToEnd();
            // Two seconds after the match ends, no enabled car is left except the hand-made
            // follower.
            Engine.Run(2);
            Assert.DoesNotContain(Object.FindObjectsOfType<Car>(), c => c.enabled && c != follower);
        }

        [Fact]
        public void ACarRemovedInViewExplodesAndOneRemovedOffScreenDoesNot()
        {
            GameObject ufo = Play.Match(online: false);
            Vector3 seen = ufo.transform.position + new Vector3(0, -ufo.transform.position.y, 8);
            Car inView = CarOn(seen - new Vector3(80, 0, 0), seen);
            Car offScreen = CarOn(seen + new Vector3(0, 0, 200), seen + new Vector3(40, 0, 200));

            Assert.Equal(0, ExplosionsWhenRemoved(offScreen));
            Assert.Equal(1, ExplosionsWhenRemoved(inView));
        }

        static int ExplosionsWhenRemoved(Car car)
        {
            int Explosions() => Object.FindObjectsOfType<ParticleSystem>().Count(p => p.gameObject.name == "CarExplosion(Clone)");
            for (int i = 0; i < 400; i++)
            {
                int before = Explosions();
                Engine.Frame();
                if (car == null)
                    return Explosions() - before;
            }
            return -1;
        }

        static Car CarOn(params Vector3[] waypoints)
        {
            var path = new GameObject("TestPath");
            foreach (Vector3 point in waypoints)
            {
                var waypoint = new GameObject("Waypoint");
                waypoint.transform.position = point;
                waypoint.transform.SetParent(path.transform);
            }
            Car car = Object.Instantiate(Game.CarPrefab.GetComponent<Car>());
            car.FollowPath(path.AddComponent<Path>());
            return car;
        }

        [Fact]
        public void PeopleWalkTheirPathsBackAndForthScreamAndAreRemovedAtTheEnd()
        {
            Play.Match(online: false);
            Human[] people = Object.FindObjectsOfType<Human>();
            Assert.Equal(Object.FindObjectsOfType<Path>().Count(p => p.IsHumanPath), people.Length);
            Human walker = people.First(h => h.Path.Waypoints[0].position.x == -40);
            float furthest = float.MinValue;

            for (int i = 0; i < 1000; i++)
            {
                Engine.Frame();
                furthest = Mathf.Max(furthest, walker.transform.position.x);
            }

            Assert.InRange(furthest, -20.2f, -19.8f);
            Assert.True(walker.transform.position.x < furthest - 5);
            Assert.Contains(AudioSource.Played, c => c.name == "Scream");
            // One frame after the match ends, every person has been removed.
            Play.ToEnd();
            Engine.Frame();
            Assert.Empty(Object.FindObjectsOfType<Human>());
        }

        [Fact]
        public void HudShowsTheTimerOneMessageNamePlatesAndSeesThroughBuildings()
        {
            GameObject ufo = Play.Match(online: false);
            // Ten seconds into the two-minute match, the timer reads 01:50. Only the singleplayer
            // panel is active.
            Engine.Run(10);
            Assert.Equal("01:50", Object.FindObjectOfType<TimeUI>().GetComponentInChildren<Text>().text);
            Assert.True(Play.Find<RectTransform>("SingleplayerOnly").gameObject.activeSelf);
            Assert.False(Play.Find<Transform>("Canvas").Find("MultiplayerOnly").gameObject.activeSelf);

            // The later message replaces the earlier one and its 1-second duration applies. So
            // after 1.1 s the text is hidden, even though FIRST asked for 3 seconds.
            MessageUI.ShowText("FIRST", 3);
            MessageUI.ShowText("SECOND", 1);
            Text message = Object.FindObjectOfType<MessageUI>().GetComponentInChildren<Text>();
            Assert.Equal(("SECOND", true), (message.text, message.enabled));
            Engine.Run(1.1f);
            Assert.False(message.enabled);

            NamePlate plate = Object.FindObjectOfType<NamePlate>();
            Assert.Equal(ufo.GetComponent<UfoSync>().Nick, plate.GetComponentInChildren<Text>().text);
            // Movement is turned off so the camera stays where it is put. With the saucer 200
            // units off to the side, the plate's x is expected to be 0.
            ufo.GetComponent<UfoMovement>().enabled = false;
            Camera.main.transform.position += new Vector3(200, 0, 0);
            Engine.Frame();
            Assert.Equal(0, plate.GetComponent<RectTransform>().anchoredPosition.x);

            ufo.GetComponent<UfoMovement>().enabled = true;
            Renderer building = Object.FindObjectsOfType<Renderer>().First(r => r.CompareTag("Building") && r.transform.position.x == -27);
            // Placing the saucer 6 units past the building in z makes that building switch to the
            // Transparent material. Moving 12 units along x puts Concrete back.
            ufo.transform.position = new Vector3(-27, ufo.transform.position.y, building.transform.position.z + 6);
            Engine.Frame();
            Assert.Equal("Transparent", building.sharedMaterial.name);
            ufo.transform.position += new Vector3(12, 0, 0);
            Engine.Frame();
            Assert.Equal("Concrete", building.sharedMaterial.name);
        }
    }
}
