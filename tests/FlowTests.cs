/*
 * Walks the scene flow of menus, intro, credits, loading, pause and endings. Each test boots one
 * scene, clicks named buttons, taps keys and advances time. It then asserts on which objects are
 * active, which scene is current, and on PlayerPrefs and static settings. Start resets the host
 * before booting, yet the volume check shows that saved prefs are read back on the next boot.
 * Statics such as save_and_load.game_load and sound_global.volume_sounds are set before Start so
 * that the booted scene picks them up.
 */
using SYMETIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FlowTests : GameTest
{
    static string Scene() => SceneManager.GetActiveScene().name;

    static void Start(string scene)
    {
        Host.Reset();
        Host.Boot(scene);
        Host.Step();
    }

    /// <summary>
    /// Checks only the object's own active flag; an inactive parent is not considered.
    /// </summary>
    static bool On(string name) => Go(name).activeSelf;

    [Fact]
    public void IntroShowsBothSplashesOnTheTimerAndLoadsMenuAt24()
    {
        Start("intro");
        // Adding up the runs: the first black frame at 6.8 s, the second by 7.1 s, Image2 with
        // Black2_1 by 12.1 s, Black2_2 by 19.1 s, still the intro at 23.9 s and the menu by 24.1
        // s.
        Host.Run(6.8f);
        Assert.True(On("Black1_1"));
        Assert.False(On("Black1_2"));
        Host.Run(0.3f);
        Assert.False(On("Black1_1"));
        Assert.True(On("Black1_2"));
        Host.Run(5f);
        Assert.Equal("intro", Scene());
        Assert.True(On("Image2") && On("Black2_1"));
        Assert.False(On("Black1_2"));
        Host.Run(7f);
        Assert.True(On("Black2_2"));
        Assert.False(On("Black2_1"));
        Host.Run(4.8f);
        Assert.Equal("intro", Scene());
        Host.Run(0.2f);
        Assert.Equal("menu", Scene());
    }

    [Fact]
    public void MainMenuTabsSunMarkerTrafficAndVolume()
    {
        // A saved sun flag shows ActiveSun instead of NoActiveSun in the play panel.
        PlayerPrefs.SetInt("sun", 1);
        Start("menu");
        Click("onClickOptions");
        Assert.True(On("GraphicPanel") && On("OptionsPanel"));
        // The options tabs are exclusive: opening one hides the other three.
        Click("onClickSound");
        Assert.Equal(new[] { false, false, false, true }, new[] { On("GraphicPanel"), On("ControlPanel"), On("GameplayPanel"), On("SoundPanel") });
        Click("onClickControl");
        Assert.Equal(new[] { false, true, false, false }, new[] { On("GraphicPanel"), On("ControlPanel"), On("GameplayPanel"), On("SoundPanel") });

        Click("onClickPlayPanel");
        Assert.True(On("GamePanel") && On("ActiveSun"));
        Assert.False(On("NoActiveSun") || On("OptionsPanel") || On("ControlPanel"));
        // The play-panel button toggles, so a second click hides the panel again.
        Click("onClickPlayPanel");
        Assert.False(On("GamePanel") || On("ActiveSun"));

        // The first click turns traffic off and saves 0. After switching language, the next click
        // turns it back on and shows the Russian label.
        Click("onClickControlTraffic");
        Assert.Equal("traffic: off", Text("TrafficText"));
        Assert.Equal(0, PlayerPrefs.GetInt("Traffic"));
        Click("onClickLangue");
        Click("onClickControlTraffic");
        Assert.Equal("Траффик: вкл", Text("TrafficText"));
        Assert.Equal(1, PlayerPrefs.GetInt("Traffic"));

        var slider = Find<Slider>("VolumeSlider");
        // Slider changes reach AudioListener.volume and the saved SoundVolume. Setting 1 before
        // restarting is read back on the next boot.
        slider.value = 0.5f;
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundVolume"));
        slider.value = 1f;
        Start("menu");
        Assert.Equal(1f, Find<Slider>("VolumeSlider").value);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void MainMenuStartsOtherSunGameOpensCreditsAndQuits()
    {
        Start("menu");
        // The second-game button stores load mode 2 and goes through the loading scene.
        Click("onClickPlay2");
        Assert.Equal(2, save_and_load.game_load);
        Assert.Equal("loading", Scene());
        Start("menu");
        Click("onClickAuthors");
        Assert.Equal("authors", Scene());
        Start("menu");
        Click("onClickExit");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LabelsFollowTheLanguage()
    {
        // Language 0 shows Russian. lang_dialog sits on the Text it changes, while lang_dialog_2
        // is given its Text. One language click switches all three labels.
        PlayerPrefs.SetInt("langue", 0);
        Start("menu");
        var dialog = Scenes.Text("Dialog", null, "Привет");
        dialog.gameObject.AddComponent<lang_dialog>().text_eng = "Hello";
        var other = new GameObject("Other").AddComponent<lang_dialog_2>();
        other.text = Scenes.Text("Dialog2", null, "Пока");
        other.text_eng = "Bye";
        Host.Step();
        Assert.Equal(new[] { "Новая игра", "Привет", "Пока" }, new[] { Text("PlayLabel"), Text("Dialog"), Text("Dialog2") });
        Click("onClickLangue");
        Assert.Equal(new[] { "New game", "Hello", "Bye" }, new[] { Text("PlayLabel"), Text("Dialog"), Text("Dialog2") });
    }

    [Fact]
    public void CreditsScrollUpAndEscapeGoesToMenu()
    {
        Start("authors");
        var credits = Find<RectTransform>("Credits");
        float y = credits.anchoredPosition.y;
        Host.Run(1f);
        // About 24 units per second of upward scroll.
        Assert.InRange(credits.anchoredPosition.y - y, 23f, 25f);
        Key(KeyCode.Escape);
        Assert.Equal("menu", Scene());
    }

    [Fact]
    public void LoadingPicksTheGameSceneByMode()
    {
        foreach (var (mode, scene) in new[] { (0, "NewController"), (1, "NewController"), (2, "NewController_sun") })
        {
            save_and_load.game_load = mode;
            Start("loading");
            // Loading waits about a second: still loading at 0.9 s and switched by 1.1 s. Modes 0
            // and 1 open the normal game and mode 2 the sun one.
            Host.Run(0.9f);
            Assert.Equal("loading", Scene());
            Host.Run(0.2f);
            Assert.Equal(scene, Scene());
        }
    }

    [Fact]
    public void GameSceneAppliesTheSharedVolume()
    {
        // The static shared volume set before boot is applied when the game scene starts.
        sound_global.volume_sounds = 0.4f;
        Start("NewController");
        Assert.Equal(0.4f, AudioListener.volume);
    }

    [Fact]
    public void PauseMenuStopsTimeAndAudioAndExitsToMenu()
    {
        Start("NewController");
        Assert.False(On("PauseMenuPanel") || Cursor.visible);
        // Escape pauses: the panel is up, the cursor is shown and unlocked, time scale is 0 and
        // audio is paused. Escape again restores all of it.
        Key(KeyCode.Escape);
        Assert.True(On("PauseMenuPanel") && Cursor.visible && AudioListener.pause);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Key(KeyCode.Escape);
        Assert.False(On("PauseMenuPanel") || AudioListener.pause);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Key(KeyCode.Escape);
        Click("Controls");
        Assert.True(On("PauseControlsPanel"));
        Click("Continue");
        Assert.False(On("PauseMenuPanel") || On("PauseControlsPanel") || AudioListener.pause);
        Assert.Equal(1f, Time.timeScale);

        // Leaving for the menu from pause must set time scale back to 1 and unpause audio, because
        // both are global and would otherwise carry into the menu.
        Key(KeyCode.Escape);
        Click("ExitMenu");
        Assert.Equal("menu", Scene());
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void EndingSavesSunFollowsDialogAndReturnsAfter10Seconds()
    {
        // Ending 1 saves the sun flag and unlocks only its own achievement.
        Start("End1");
        Assert.Equal(1, PlayerPrefs.GetInt("sun"));
        Assert.True(Cp67Achievements.IsUnlocked("ACH_CASE_CLOSED"));
        Assert.False(Cp67Achievements.IsUnlocked("ACH_CASE_CLOSED_ALT"));
        Assert.True(On("ImageFon") && !On("Image1") && !On("Titles"));
        for (int i = 0; i < 4; i++) Key(KeyCode.Return);
        Host.Step();
        Assert.Equal("Line 5", Text("DialogText"));
        Assert.True(On("Image1") && !On("ImageFon") && !On("Image2"));
        for (int i = 0; i < 4; i++) Key(KeyCode.Return);
        Host.Step();
        Assert.True(On("Image2"));
        // The titles appear between 4.8 and 5.1 s after Image2. Return does nothing until about 10
        // s after Image2: the scene is still End1 near 9.9 s and loads the menu after that.
        Host.Run(4.8f);
        Assert.False(On("Titles"));
        Host.Run(0.3f);
        Assert.True(On("Titles"));
        Key(KeyCode.Return);
        Host.Run(4.8f);
        Key(KeyCode.Return);
        Assert.Equal("End1", Scene());
        Host.Run(0.2f);
        Key(KeyCode.Return);
        Assert.Equal("menu", Scene());

        // Ending 2 unlocks the alternate achievement.
        Start("End2");
        Assert.True(Cp67Achievements.IsUnlocked("ACH_CASE_CLOSED_ALT"));
    }
}
