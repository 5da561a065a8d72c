// The start's scene builders: each scene the game loads, holding only the objects and wiring that
// its scripts need, as the scene would. The tests build their scenes through these too.
using System;
using EvolveGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Each name maps to the builder Host runs when that scene loads, and registering a name again
    /// replaces its builder. End1 and End2 both use Ending, so they build the same objects; the two
    /// NewController scenes differ only in the flag passed to Game.
    /// </summary>
    public static void RegisterAll()
    {
        Host.AddScene("intro", Intro);
        Host.AddScene("menu", Menu);
        Host.AddScene("loading", () => new GameObject("Loading").AddComponent<loading_scene>());
        Host.AddScene("NewController", () => Game(false));
        Host.AddScene("NewController_sun", () => Game(true));
        Host.AddScene("authors", Authors);
        Host.AddScene("End1", Ending);
        Host.AddScene("End2", Ending);
    }

    // ----- building blocks -----
    public static GameObject Canvas(string name = "Canvas")
    {
        // No RectTransform is asked for, so the cast below holds only because adding a Canvas
        // gives the object one, as in Unity. The size is read from Screen once, at build time, so
        // a later resolution change leaves it as it was.
        var go = new GameObject(name);
        go.AddComponent<Canvas>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        return go;
    }

    public static GameObject Panel(string name, Transform parent, float width = 400, float height = 300)
    {
        // The object is made with a RectTransform from the start, so the sizeDelta cast cannot
        // fail. Passing false to SetParent keeps its local values rather than its world position.
        // The defaults give a 400 by 300 panel.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.AddComponent<Image>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var t = go.AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, Action onClick, string label = null)
    {
        // A button is a 200 by 40 panel, which gives it the Image it sits on, plus a child Label.
        // With no label the caption is the name, so Button("Continue", ...) shows Continue.
        var go = Panel(name, parent, 200, 40);
        var b = go.AddComponent<Button>();
        b.onClick.AddListener(() => onClick());
        Text("Label", go.transform, label ?? name);
        return b;
    }

    public static GameObject Player(Vector3 position)
    {
        var player = new GameObject("Player");
        player.tag = "Player";
        player.transform.position = position;
        // The capsule is 1.8 high with its center 0.9 up, so its bottom is at the player's
        // position (0.9 − 0.9 = 0) and its top at 1.8. Placed at y 0 on Ground, the player starts
        // touching the floor.
        var cc = player.AddComponent<CharacterController>();
        cc.center = Vector3.up * 0.9f;
        cc.height = 1.8f;
        cc.radius = 0.35f;
        var cam = new GameObject("Camera");
        cam.tag = "Player_camera";
        cam.transform.SetParent(player.transform, false);
        cam.transform.localPosition = Vector3.up * 1.6f;
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        player.AddComponent<PlayerController>().Camera = cam.transform;
        return player;
    }

    public static GameObject Ground(float size = 600f)
    {
        var ground = new GameObject("Ground");
        var box = ground.AddComponent<BoxCollider>();
        // The box is 1 thick and centered 0.5 down, so its top face is at y 0, where Game places
        // the player. The default size of 600 reaches 300 each way from the origin.
        box.center = Vector3.down * 0.5f;
        box.size = new Vector3(size, 1f, size);
        return ground;
    }

    // ----- scenes -----
    static void Intro()
    {
        var canvas = Canvas().transform;
        var s = new GameObject("SceneStart").AddComponent<scene_start>();
        s.image1 = Panel("Image1", canvas);
        s.image2 = Panel("Image2", canvas);
        s.image_black1_1 = Panel("Black1_1", canvas);
        s.image_black1_2 = Panel("Black1_2", canvas);
        s.image_black2_1 = Panel("Black2_1", canvas);
        s.image_black2_2 = Panel("Black2_2", canvas);
        // cursor is not public, so it is set by reflection through its exact name. If that field
        // is renamed, GetField gives null and SetValue throws, which fails the scene build.
        typeof(scene_start).GetField("cursor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(s, new Texture2D(32, 32) { name = "cursor" });
    }

    static void Menu()
    {
        var canvas = Canvas().transform;
        Panel("Background", canvas, 1920, 1080);
        Text("Title", canvas, "City 67");
        var menu = new GameObject("MainMenu").AddComponent<main_menu>();
        menu.control = Panel("ControlPanel", canvas);
        menu.graphic = Panel("GraphicPanel", canvas);
        menu.gameplay = Panel("GameplayPanel", canvas);
        menu.options = Panel("OptionsPanel", canvas);
        menu.sound = Panel("SoundPanel", canvas);
        menu.gamepanel = Panel("GamePanel", canvas);
        menu.active_sun = Panel("ActiveSun", menu.gamepanel.transform, 40, 40);
        menu.noactive_sun = Panel("NoActiveSun", menu.gamepanel.transform, 40, 40);
        // The sun markers are children of gamepanel, and all three start inactive, so none of them
        // shows when the menu first appears.
        menu.gamepanel.SetActive(false);
        menu.active_sun.SetActive(false);
        menu.noactive_sun.SetActive(false);
        var slider = new GameObject("VolumeSlider", typeof(RectTransform));
        slider.transform.SetParent(menu.sound.transform, false);
        menu.slider_obj = slider.AddComponent<Slider>();
        // The value is set before the listener is added, so this first assignment does not call
        // onClickVolume.
        menu.slider_obj.value = 1f;
        menu.slider_obj.onValueChanged.AddListener(v => menu.onClickVolume());
        menu.text_traffic = Text("TrafficText", menu.gameplay.transform, "");
        menu.text_langue = Text("LangueText", menu.gameplay.transform, "");
        // Every public method of main_menu whose name starts with onClick, except onClickVolume,
        // which the slider drives, gets a button named after it. Invoke passes no arguments, so
        // such a method that takes parameters would throw when its button is clicked. foreach
        // gives each lambda its own m.
        foreach (var m in typeof(main_menu).GetMethods())
            if (m.Name.StartsWith("onClick") && m.Name != "onClickVolume")
                Button(m.Name, canvas, () => m.Invoke(menu, null));
        var play = Text("PlayLabel", canvas, "");
        var lang = play.gameObject.AddComponent<lang_mainmenu>();
        lang.text_eng = "New game";
        lang.text_rus = "Новая игра";
    }

    static void Game(bool sun)
    {
        var light = new GameObject("Sun").AddComponent<Light>();
        light.type = LightType.Directional;
        // The flag only tilts the light: true gives Euler (30, 60, 0) and false gives (150, −60,
        // 0).
        light.transform.rotation = Quaternion.Euler(sun ? 30f : 150f, sun ? 60f : -60f, 0f);
        Ground();
        var player = Player(new Vector3(0f, 0f, 0f));
        var canvas = Canvas("HUD").transform;

        var home = new GameObject("HomePoint");
        home.transform.position = new Vector3(0f, 0f, -10f);
        var locker = new GameObject("HomeLocker");
        // The trigger is a 2-unit cube at (8, 1, 8), so it spans y 0 to 2 and x and z 7 to 9.
        locker.transform.position = new Vector3(8f, 1f, 8f);
        var zone = locker.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(2f, 2f, 2f);
        var tp = locker.AddComponent<teleport_to_home>();
        tp.teleport_mission = home;
        tp.player = player;
        tp.text = Panel("HomeText", canvas);
        Text("Label", tp.text.transform, "Home");
        // The cars stand in a row at z 20, x 20 to 50 in steps of 6. Their positions are copied
        // after placement, and Vector3 is a struct, so moving a car later leaves car1 to car6
        // unchanged.
        var cars = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            cars[i] = new GameObject("Car" + (i + 1));
            cars[i].transform.position = new Vector3(20f + i * 6f, 0f, 20f);
        }
        tp.car1_obj = cars[0]; tp.car2_obj = cars[1]; tp.car3_obj = cars[2];
        tp.car4_obj = cars[3]; tp.car5_obj = cars[4]; tp.car6_obj = cars[5];
        tp.car1 = cars[0].transform.position; tp.car2 = cars[1].transform.position; tp.car3 = cars[2].transform.position;
        tp.car4 = cars[3].transform.position; tp.car5 = cars[4].transform.position; tp.car6 = cars[5].transform.position;

        var pause = new GameObject("PauseMenu").AddComponent<menu_pause>();
        pause.player = player;
        pause.menu = Panel("PauseMenuPanel", canvas);
        Text("Label", pause.menu.transform, "Pause");
        Button("Continue", pause.menu.transform, pause.onClickContinue);
        Button("Controls", pause.menu.transform, pause.onClickControl);
        Button("ExitMenu", pause.menu.transform, pause.onClickExitMenu);
        Button("ExitGame", pause.menu.transform, pause.onClickExitGame);
        pause.control = Panel("PauseControlsPanel", canvas);
        Text("Label", pause.control.transform, "WASD: walk, Mouse: look, Esc: pause");

        new GameObject("Sounds").AddComponent<sounds_setting>();
    }

    static void Authors()
    {
        var canvas = Canvas().transform;
        var credits = Panel("Credits", canvas, 800, 3000);
        Text("Label", credits.transform, "Authors");
        credits.AddComponent<authors>();
    }

    static void Ending()
    {
        var canvas = Canvas().transform;
        var end = new GameObject("End").AddComponent<end1>();
        end.image_fon = Panel("ImageFon", canvas);
        end.image1 = Panel("Image1", canvas);
        end.image2 = Panel("Image2", canvas);
        end.titr = Panel("Titles", canvas);
        Text("Label", end.titr.transform, "The End");
        end.dialog = Panel("Dialog", canvas);
        var d = end.dialog.AddComponent<dialog_wan>();
        d.text_dialog = Text("DialogText", end.dialog.transform, "");
        d.message = new string[9];
        d.messageeng = new string[9];
        for (int i = 0; i < 9; i++)
        {
            d.message[i] = "Реплика " + (i + 1);
            d.messageeng[i] = "Line " + (i + 1);
        }
        d.dialogs_ost = Panel("OtherDialog1", canvas);
        d.dialogs_ost2 = Panel("OtherDialog2", canvas);
    }
}
