// The host's part: the Menu scene, built in code as the Unity editor would hold it, each control
// wired as the scene wires it. Art is a blank placeholder.
using System.Linq;
using IOGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Game;

namespace Example
{
    public static class Menu
    {
        public static void Build()
        {
            Camera();
            Transform canvas = Ui(null, "MenuCanvas", typeof(Canvas)).transform;
            GameStarter starter = Child(null, "GameStarter", typeof(GameStarter)).GetComponent<GameStarter>();
            Button(canvas, "Singleplayer", starter.StartSingleplayer);
            Button(canvas, "Multiplayer", starter.StartMultiplayer);

            Options options = Ui(canvas, "Options", typeof(Options)).GetComponent<Options>();
            options.VolumeSlider = Ui(options.transform, "Volume", typeof(Slider)).GetComponent<Slider>();
            options.QualityDropdown = Ui(options.transform, "Quality", typeof(Dropdown)).GetComponent<Dropdown>();

            GameObject nick = Ui(canvas, "Nickname", typeof(InputField), typeof(NicknameField));
            nick.GetComponent<InputField>().onEndEdit.AddListener(text => nick.GetComponent<NicknameField>().SaveNick());

            SkinSelection skins = Ui(canvas, "Skins", typeof(SkinSelection)).GetComponent<SkinSelection>();
            skins.SkinParent = Child(null, "SkinPreview").transform;
            Button(skins.transform, "Next", skins.Next);
            Button(skins.transform, "Previous", skins.Previous);

            Child(null, "Ads", typeof(Reklamy));

            Social social = Ui(canvas, "Social", typeof(Image), typeof(Social)).GetComponent<Social>();
            social.img = social.GetComponent<Image>();
            social.sprity = Sprites("Social", 4);
            CloneObject clouds = Ui(canvas, "Clouds", typeof(Image), typeof(AudioSource), typeof(CloneObject)).GetComponent<CloneObject>();
            clouds.Object = Ui(clouds.transform, "Cloud", typeof(Image));
            clouds.Times = 5;
            clouds.img = clouds.GetComponent<Image>();
            clouds.sprity = Sprites("Cloud", 4);
            clouds.zvuky = Enumerable.Range(0, 7).Select(i => new AudioClip("Jingle" + i)).ToArray();
        }

        static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite(name + i)).ToArray();

        static void Button(Transform parent, string name, UnityAction onClick) =>
            Ui(parent, name, typeof(Button)).GetComponent<Button>().onClick.AddListener(onClick);
    }
}
