// Menu jobs, through the Menu scene: options, nickname, skins, ads, navigation and decorations.
using System.Linq;
using IOGame;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void OptionsApplyAndKeepVolumeAndQualityAndClearPrefsEmptiesThem()
        {
            Play.Menu();
            var options = Object.FindObjectOfType<Options>();
            Assert.Equal(QualitySettings.names, options.QualityDropdown.options.Select(o => o.text));
            options.VolumeSlider.value = 0.3f;
            options.QualityDropdown.value = 1;
            Assert.Equal((0.3f, 1), (AudioListener.volume, QualitySettings.GetQualityLevel()));

            Play.Load("Menu");
            options = Object.FindObjectOfType<Options>();
            Assert.Equal((0.3f, 1), (options.VolumeSlider.value, options.QualityDropdown.value));
            AudioListener.volume = 1;
            QualitySettings.SetQualityLevel(4);
            Play.Start(online: false);
            Assert.Equal((0.3f, 1), (AudioListener.volume, QualitySettings.GetQualityLevel()));

            Play.Load("Menu");
            Object.FindObjectOfType<Options>().DebugClearPrefs();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.Equal(-1, PlayerPrefs.GetFloat("volume", -1));
        }

        [Fact]
        public void NicknameFieldShowsAKeptNickSavesNonBlankEditsAndNamesThePlayerOnline()
        {
            Play.Menu();
            var field = Object.FindObjectOfType<InputField>();
            string guest = field.text;
            Assert.Matches("^Guest[0-9]{1,4}$", guest);
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.Equal(guest, PlayerPrefs.GetString("nick"));

            field.text = " ";
            field.onEndEdit.Invoke(field.text);
            Assert.Equal(guest, Options.NickName);
            field.text = "Ada";
            field.onEndEdit.Invoke(field.text);
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Play.Load("Menu");
            Assert.Equal("Ada", Object.FindObjectOfType<InputField>().text);

            GameObject me = Play.Start(online: true);
            Assert.Equal("Ada", me.GetComponent<UfoSync>().Nick);
        }

        [Fact]
        public void SkinButtonsCycleKeepAndPreviewTheSkinThatThePlayerWears()
        {
            Play.Menu();
            Transform preview = Play.Find<Transform>("SkinPreview");
            Assert.Equal(0, SkinSelection.SelectedSkinId);
            foreach (string button in new[] { "Next", "Next", "Next", "Previous" })
                Example.Program.Press(button);
            Engine.Frame();
            Assert.Equal(2, SkinSelection.SelectedSkinId);
            Assert.Equal(new[] { "Tornado2(Clone)" }, preview.Cast<Transform>().Select(t => t.gameObject.name));
            Example.Program.Press("Previous");
            Engine.Frame();
            Assert.Equal(1, PlayerPrefs.GetInt("skinId"));
            Assert.Equal(new Vector3(0, -1, 0), preview.GetChild(0).localPosition);

            GameObject me = Play.Start(online: true);
            Assert.Equal(1, me.GetComponent<UfoSync>().SkinId);
            Assert.Equal("Tornado1(Clone)", me.transform.Find("Tornado").GetChild(0).gameObject.name);
            Assert.All(Play.Ais, ai => Assert.Equal(SkinSelection.GetSkinIdForAI(ai.Nick), ai.SkinId));
        }

        [Fact]
        public void AnAdShowsHalfASecondAfterAGameSceneLoadsAtMostOnceIn30Seconds()
        {
            Play.Menu();
            Engine.Run(1);
            Assert.Equal(0, Advertisement.ShownCount);
            Example.Program.Press("Singleplayer");
            Engine.Run(0.45f);
            Assert.Equal(0, Advertisement.ShownCount);
            Engine.Run(0.1f);
            Assert.Equal(1, Advertisement.ShownCount);

            Play.Load("Menu");
            Engine.Frame();
            Assert.Single(Object.FindObjectsOfType<Reklamy>());
            Example.Program.Press("Singleplayer");
            Engine.Run(2);
            Assert.Equal(1, Advertisement.ShownCount);
            Play.Load("Menu");
            Engine.Run(30);
            Example.Program.Press("Singleplayer");
            Engine.Run(1);
            Assert.Equal(2, Advertisement.ShownCount);
        }

        [Fact]
        public void ButtonsLoadTheirSceneAndPausingOrLeavingTheLoaderEndsTheSession()
        {
            Play.Fresh();
            Play.Load("ConnectionFailure");
            Example.Program.Press("BackButton");
            Engine.Frame();
            Assert.Equal("Menu", Application.loadedLevelName);

            Play.Start(online: true);
            Engine.Send("OnApplicationPause", false);
            Engine.Frame();
            Assert.True(PhotonNetwork.inRoom);
            Engine.Send("OnApplicationPause", true);
            Engine.Frame();
            Assert.Equal("Menu", Application.loadedLevelName);
            Assert.False(PhotonNetwork.inRoom);
            Assert.False(PhotonNetwork.connected);
        }

        [Fact]
        public void MenuDecorationsCopyTheirObjectAndPickASpriteAndASound()
        {
            Play.Menu();
            Engine.Frame();
            var clouds = Object.FindObjectOfType<CloneObject>();
            Assert.Equal(clouds.Times + 1, clouds.transform.Cast<Transform>().Count(t => t.gameObject.name.StartsWith("Cloud")));
            Assert.Contains(clouds.img.sprite, clouds.sprity);
            Assert.Contains(AudioSource.Played.Last(), clouds.zvuky);
            var social = Object.FindObjectOfType<IOGame.Social>();
            Assert.Contains(social.img.sprite, social.sprity);
        }
    }
}
