// The host's part, done in code: the assets, prefabs and scenes that the Unity editor would hold,
// in their plainest working form. Art (sounds, materials, sprites, models) is a blank placeholder.
using System;
using IOGame;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Game
    {
        public const string Level = "City";

        public static Levels Levels { get; private set; }
        public static GameObject PlayerPrefab { get; private set; }
        public static GameObject CarPrefab { get; private set; }
        public static GameObject HumanPrefab { get; private set; }
        public static AudioClip WinSound { get; } = new AudioClip("Win");
        public static AudioClip LoseSound { get; } = new AudioClip("Lose");

        static int Pickable => LayerMask.NameToLayer("PickableObjects");

        /// <summary>Grid cells of the level that hold a tall building instead of a small box.</summary>
        static readonly (int x, int z)[] s_Buildings = { (3, 4), (9, 9), (12, 6), (6, 12) };
        const int GridSize = 16;

        public static void Setup()
        {
            if (Levels != null)
                return;
            Resources.Register("LevelSettings", new LevelSettings { SceneNames = new[] { Level } });
            Levels = ScriptableObject.CreateInstance<Levels>();
            Levels.TotalObjecCount = GridSize * GridSize;
            Levels.Data = new[]
            {
                LevelInfo(5, 2, 8, 60, new Vector3(0, 14, -12), 50),
                LevelInfo(8, 3.5f, 10, 62, new Vector3(0, 17, -14), 52),
                LevelInfo(12, 5, 12, 65, new Vector3(0, 21, -17), 54),
                LevelInfo(16, 7, 14, 68, new Vector3(0, 25, -20), 56),
                LevelInfo(20, 9, 16, 70, new Vector3(0, 29, -24), 58),
            };
            for (int id = 0; id < 3; id++)
            {
                GameObject tornado = Engine.Asset(() => new GameObject("Tornado" + id, typeof(ParticleSystem)));
                Resources.Register("Skin" + id, new TornadoSkin
                {
                    name = "Skin" + id, Id = id, TornadoPrefab = tornado, MaxHeight = 20, ScaleMultiplier = 1 + id * 0.5f,
                    ScaleMode = id == 1 ? TornadoSkin.TornadoScaleMode.Height : TornadoSkin.TornadoScaleMode.Radius,
                    PreviewLocalPosition = id == 1 ? new Vector3(0, -1, 0) : Vector3.zero
                });
            }
            GameObject explosion = Engine.Asset(() => new GameObject("CarExplosion", typeof(ParticleSystem)));
            Resources.Register("CarExplosion", explosion);
            PlayerPrefab = Engine.Asset(() => Player(explosion));
            Resources.Register("Player", PlayerPrefab);
            CarPrefab = Engine.Asset(() => Object(null, "Car", Vector3.zero, new Vector3(3, 2, 3), "Car", typeof(Car)));
            HumanPrefab = Engine.Asset(() => Object(null, "Human", Vector3.zero, new Vector3(0.6f, 1.8f, 0.6f), "Human",
                typeof(Human), typeof(AudioSource), typeof(Animation)));
            HumanPrefab.GetComponent<AudioSource>().clip = new AudioClip("Scream");

            Engine.AddScene("Menu", Menu.Build);
            Engine.AddScene("Loader", () => Child(null, "PhotonConnector", typeof(PhotonConnector)).GetComponent<PhotonConnector>().ConnectingPanel =
                Label(Child(null, "Connecting"), "Text", "CONNECTING...").gameObject);
            Engine.AddScene("ConnectionFailure", () =>
            {
                Camera();
                Label(Child(null, "ConnectionFailure"), "Text", "CONNECTION FAILED");
                Child(null, "BackButton", typeof(Button), typeof(LoadSceneButton)).GetComponent<LoadSceneButton>().SceneName = "Menu";
            });
            Engine.AddScene(Level, BuildLevel);
        }

        static Levels.LevelInfo LevelInfo(int objects, float radius, float height, float fov, Vector3 offset, float angle) =>
            new Levels.LevelInfo { ObjectsToLevelUp = objects, Radius = radius, Height = height, CameraFOV = fov, CameraOffset = offset, CameraAngle = angle };

        static GameObject Player(GameObject explosion)
        {
            GameObject player = new GameObject("Player", typeof(PhotonView), typeof(UfoSync), typeof(UfoScore), typeof(ObjectSucking),
                typeof(UfoMovement), typeof(UfoAI), typeof(UfoVisibility), typeof(UfoDeathHandler), typeof(AudioSource));
            player.GetComponent<UfoAI>().enabled = false;
            player.GetComponent<UfoScore>().LevelInfos = Levels;
            player.GetComponent<ObjectSucking>().SuckSound = new AudioClip("Suck");
            player.GetComponent<UfoVisibility>().TransparentMaterial = new Material("Transparent");
            player.GetComponent<UfoDeathHandler>().ExplosionEffectPrefab = explosion;
            player.GetComponent<UfoDeathHandler>().ExplosionSound = new AudioClip("Explosion");
            Child(player.transform, "Ufo", typeof(Renderer));
            Child(player.transform, "Cone", typeof(Renderer));
            Child(player.transform, "Tornado");
            GameObject sphere = Child(player.transform, "Sphere", typeof(BoxCollider));
            sphere.tag = "Player";
            sphere.layer = LayerMask.NameToLayer("Players");
            return player;
        }

        static void BuildLevel()
        {
            Camera();
            Child(null, "LevelBounds", typeof(BoxCollider), typeof(LevelBounds)).GetComponent<BoxCollider>().size = new Vector3(100, 20, 100);
            Transform city = Child(null, "City").transform;
            for (int x = 0; x < GridSize; x++)
            {
                for (int z = 0; z < GridSize; z++)
                {
                    var position = new Vector3(-45 + 6 * x, 0, -45 + 6 * z);
                    if (Array.IndexOf(s_Buildings, (x, z)) >= 0)
                        Object(city, "Building", position, new Vector3(4, 12, 4), "Building").GetComponent<Renderer>().sharedMaterial = new Material("Concrete");
                    else
                        Object(city, "Box", position, Vector3.one, "Untagged");
                }
            }
            foreach (Vector3 hint in new[] { new Vector3(-25, 0, -25), new Vector3(25, 0, -25), new Vector3(-25, 0, 25), new Vector3(25, 0, 25) })
            {
                GameObject go = Child(null, "AIHint");
                go.tag = "AIHint";
                go.transform.position = hint;
            }
            Path(false, new Vector3(-60, 0, -48), new Vector3(-20, 0, -48), new Vector3(20, 0, -48), new Vector3(60, 0, -48));
            Path(false, new Vector3(60, 0, 48), new Vector3(0, 0, 48), new Vector3(-60, 0, 48));
            Path(true, new Vector3(-40, 0, 0), new Vector3(-30, 0, 0), new Vector3(-20, 0, 0));
            Path(true, new Vector3(10, 0, 0), new Vector3(20, 0, 0), new Vector3(30, 0, 0));
            Path(true, new Vector3(0, 0, -30), new Vector3(0, 0, -20), new Vector3(0, 0, -10));
            GameManager gameManager = Child(null, "GameManager", typeof(GameManager)).GetComponent<GameManager>();
            gameManager.GetReadySound = new AudioClip("GetReady");
            gameManager.GoSound = new AudioClip("Go");
            Child(null, "CarManager", typeof(PhotonView), typeof(CarManager)).GetComponent<CarManager>().CarPrefabs = new[] { CarPrefab.GetComponent<Car>() };
            Child(null, "HumanManager", typeof(HumanManager)).GetComponent<HumanManager>().HumanPrefabs = new[] { HumanPrefab.GetComponent<Human>() };
            Hud();
        }

        static void Hud()
        {
            GameObject canvas = Ui(null, "Canvas", typeof(Canvas));
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            Transform c = canvas.transform;
            Label(Ui(c, "Message", typeof(Image), typeof(MessageUI)), "Text", "");
            Label(Ui(c, "Timer", typeof(TimeUI)), "Text", "");
            ScoreUI score = Ui(c, "Score", typeof(ScoreUI)).GetComponent<ScoreUI>();
            score.ScoreTextTemplate = Label(score.gameObject, "Popup", "");
            score.ScoreTextTemplate.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
            score.KillCountText = Label(score.gameObject, "Kills", "Kills: 0");
            SuckProgressBar bar = Ui(Ui(c, "SingleplayerOnly", typeof(DeactiveInMultiplayer)).transform, "Progress", typeof(SuckProgressBar)).GetComponent<SuckProgressBar>();
            bar.FillImage = Ui(bar.transform, "Fill", typeof(Image)).GetComponent<Image>();
            bar.Text = Label(bar.gameObject, "Percent", "");
            PlayerList list = Ui(Ui(c, "MultiplayerOnly", typeof(DeactiveInSingleplayer)).transform, "PlayerList", typeof(PlayerList)).GetComponent<PlayerList>();
            list.ScoreLines = new GameObject[4];
            for (int i = 0; i < 4; i++)
                list.ScoreLines[i] = Line(list.transform, "Line" + i);
            SearchingForPlayersUI searching = Ui(c, "Searching", typeof(SearchingForPlayersUI)).GetComponent<SearchingForPlayersUI>();
            searching.Text = Label(searching.gameObject, "Text", "");
            searching.DisableOnCountDown = Label(searching.gameObject, "Tip", "Eat everything!").gameObject;
            TimeOutUI timeOut = Ui(c, "TimeOut", typeof(TimeOutUI)).GetComponent<TimeOutUI>();
            timeOut.WinSound = WinSound;
            timeOut.LoseSound = LoseSound;
            timeOut.SingleplayerResultText = Label(timeOut.gameObject, "Result", "");
            timeOut.PlayerLineTemplate = Line(timeOut.transform, "PlayerLine");
            Ui(timeOut.transform, "MenuButton", typeof(Button), typeof(LoadSceneButton)).GetComponent<LoadSceneButton>().SceneName = "Menu";
            Ui(c, "Touch", typeof(TouchControls)).GetComponent<RectTransform>().sizeDelta = new Vector2(500, 500);
            for (int i = 0; i < 8; i++)
            {
                Label(Ui(c, "NamePlate" + i, typeof(NamePlate)), "Text", "");
                c.Find("NamePlate" + i).GetComponent<NamePlate>().Offset = new Vector3(0, 3, 0);
            }
        }

        static GameObject Line(Transform parent, string name)
        {
            GameObject line = Ui(parent, name);
            Label(line, "Name", "");
            Label(line, "Score", "");
            return line;
        }

        static void Path(bool human, params Vector3[] waypoints)
        {
            GameObject path = Child(null, human ? "HumanPath" : "CarPath", typeof(Path));
            path.GetComponent<Path>().IsHumanPath = human;
            for (int i = 0; i < waypoints.Length; i++)
                Child(path.transform, "Waypoint" + i).transform.position = waypoints[i];
        }

        /// <summary>A pickable object standing on the ground, with a box collider and a renderer.</summary>
        static GameObject Object(Transform parent, string name, Vector3 position, Vector3 size, string tag, params Type[] scripts)
        {
            GameObject go = Child(parent, name, scripts);
            go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            go.AddComponent<Renderer>();
            go.transform.position = position;
            go.transform.localScale = size;
            go.tag = tag;
            go.layer = Pickable;
            return go;
        }

        public static void Camera()
        {
            GameObject camera = Child(null, "Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 20, -20);
            camera.transform.rotation = Quaternion.Euler(50, 0, 0);
        }

        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Ui(Transform parent, string name, params Type[] components)
        {
            var types = new Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            return Child(parent, name, types);
        }

        public static Text Label(GameObject parent, string name, string text)
        {
            Text label = Ui(parent.transform, name, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }
    }
}
