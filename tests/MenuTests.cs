/*
 * Boots the menu scene over stored preferences and checks that the menu shows the saved language
 * (0 gives Russian labels), traffic setting and volume. It also checks that the language button
 * switches the labels to English and saves 1, that onClickPlay1 leaves the menu active right after
 * the click, and that onClickPlay loads the loading scene and resets the load flag.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MainMenuRestoresSettingsSwitchesLanguageAndStartsGames()
    {
        PlayerPrefs.SetInt("langue", 0);
        PlayerPrefs.SetInt("Traffic", 0);
        PlayerPrefs.SetFloat("SoundVolume", 0.3f);
        // The static volume differs from the stored 0.3, so the asserts below show that the menu
        // applies the preference.
        sound_global.volume_sounds = 0.7f;
        Host.Boot("menu");
        Host.Step();
        Assert.Equal("Русский", Text("LangueText"));
        Assert.Equal("Траффик: выкл", Text("TrafficText"));
        Assert.Equal(0.3f, Find<UnityEngine.UI.Slider>("VolumeSlider").value);
        Assert.Equal(0.3f, AudioListener.volume);

        Click("onClickLangue");
        Assert.Equal("English", Text("LangueText"));
        Assert.Equal("traffic: off", Text("TrafficText"));
        Assert.Equal(1, PlayerPrefs.GetInt("langue"));

        Click("onClickPlay1");
        Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        Click("onClickPlay");
        Assert.Equal("loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(0, save_and_load.game_load);
    }
}
