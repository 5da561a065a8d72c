/*
 * Builds small scenes from bare GameObjects and drives the story scripts with simulated axes, keys
 * and elapsed time through Host, then asserts what each script shows, hides, counts or saves. The
 * static helpers assemble the recurring pieces: trigger zones, a player whose camera can fire
 * triggers, the distance readout with its destination zone, dialogs, and the mission counter
 * object. Wire fills every unset public GameObject field so scripts can toggle it, and fields that
 * need a specific object are assigned after Wire to override it. Several tests also set shared
 * static state directly, such as langue_setting.langue, dialog_restart.restart and
 * hit_detector.speed_active.
 */
using EvolveGames;
using SYMETIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests : GameTest
{
    /// <summary>
    /// Creates a bare named object. Passing active false gives an object that starts hidden, so a
    /// later activeSelf true can only come from the script under test.
    /// </summary>
    static GameObject Obj(string name, bool active = true)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Places a trigger box 2 units on a side centred on position, so a zone at z 4 spans z 3 to 5
    /// and y 0 to 2 when placed at y 1. It returns the requested component and reuses one the
    /// object already has, such as its Transform, instead of adding a second.
    /// </summary>
    static T Zone<T>(string name, Vector3 position) where T : Component
    {
        var g = new GameObject(name);
        g.transform.position = position;
        var box = g.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * 2f;
        return g.GetComponent<T>() ?? g.AddComponent<T>();
    }

    /// <summary>
    /// Uses reflection to give every public GameObject field of T that is still null a fresh active
    /// object named after the type and field. T is the compile-time type, and GetFields with no
    /// flags covers public instance and static fields only. Fields already set are left alone.
    /// </summary>
    static T Wire<T>(T c) where T : Component
    {
        // Because the filled objects start active, a test can treat activeSelf false on one of
        // them as proof that the script hid it.
        foreach (var f in typeof(T).GetFields())
            if (f.FieldType == typeof(GameObject) && f.GetValue(c) == null) f.SetValue(c, Obj(typeof(T).Name + "." + f.Name));
        return c;
    }

    /// <summary>
    /// Adds a small kinematic sphere collider and a rigidbody to the child named Camera. Unity only
    /// raises trigger events when one side has a rigidbody, and the zones built here have none, so
    /// the camera is what sets off every zone.
    /// </summary>
    static GameObject Player(Vector3 at)
    {
        Scenes.Ground();
        var p = Scenes.Player(at);
        var cam = p.transform.Find("Camera").gameObject;
        cam.AddComponent<SphereCollider>().radius = 0.2f;
        cam.AddComponent<Rigidbody>().isKinematic = true;
        return p;
    }

    // The player camera's distance display with its destination zone (target_menu) at zoneAt.
    static target_mission Distance(GameObject player, Vector3 zoneAt)
    {
        // The readout lives on a HUD canvas, and its text object is named DistanceText so the
        // tests can read it through Text.
        var canvas = Scenes.Canvas("HUD").transform;
        // The component goes on the camera because later tests fetch target_mission through
        // GetComponent on camera_start.
        var t = player.transform.Find("Camera").gameObject.AddComponent<target_mission>();
        t.player = player;
        t.target = Obj("Marker");
        // The marker starts at z 200. The destination test checks that a Return pressed outside
        // the zone leaves it there.
        t.target.transform.position = new Vector3(0, 0, 200);
        t.panel = Scenes.Panel("DistancePanel", canvas);
        t.text = Scenes.Text("DistanceText", t.panel.transform, "");
        var m = Zone<target_menu>("TargetZone", zoneAt);
        m.player = player;
        m.target = t.target;
        // The highlight starts hidden, and the tests read it turning on as the sign that the
        // player is inside the zone.
        m.target_podsv = Obj("Highlight", false);
        m.cameras = new[] { t.gameObject };
        return t;
    }

    static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Holds Vertical at axis for the given seconds, releases it, then takes one more step so that
    /// trigger changes from the last movement are processed before the asserts. A positive axis
    /// brings the player from z 0 into a zone at z 4 within one second.
    /// </summary>
    static void Walk(float axis, float seconds)
    {
        Host.SetAxis("Vertical", axis);
        Host.Run(seconds);
        Host.SetAxis("Vertical", 0);
        Host.Step();
    }

    /// <summary>
    /// Adds a dialog_system to the zone's object, with its panel and text named after that object,
    /// so a zone named Dialog is read as DialogText and Checkpoint16 as Checkpoint16Text. The same
    /// lines are used for both languages, so the asserts hold whatever langue_setting.langue is.
    /// </summary>
    static dialog_system Dialog(Component on, params string[] lines)
    {
        var d = on.gameObject.AddComponent<dialog_system>();
        d.text = Scenes.Panel(on.name + "Panel", Scenes.Canvas().transform);
        d.text_dialog = Scenes.Text(on.name + "Text", d.text.transform, "");
        d.message = d.messageeng = lines;
        // The panel starts hidden so that its first appearance comes only from the player
        // entering.
        d.text.SetActive(false);
        return d;
    }

    [Fact]
    public void DialogSystemPagesWhilePlayerWalksInside()
    {
        Scenes.Ground();
        Scenes.Player(Vector3.zero);
        var d = Dialog(Zone<Transform>("Dialog", new Vector3(0, 1, 4)), "Line 0", "Line 1", "Line 2");
        Host.Step();
        Assert.False(d.text.activeSelf);
        Walk(1, 1f);
        Assert.True(d.text.activeSelf);
        Assert.Equal("Line 0", Text("DialogText"));
        Key(KeyCode.Return);
        Assert.Equal("Line 1", Text("DialogText"));
        Walk(-1, 1.5f);
        Assert.False(d.text.activeSelf);
        Key(KeyCode.Return);
        Assert.Equal(1, d.numberDialog);
    }

    /// <summary>
    /// Distance runs first so the player's camera carries a target_mission and a TargetZone exists,
    /// because the cutscene tests read both.
    /// </summary>
    static start_catscene Cutscene(GameObject player)
    {
        Distance(player, new Vector3(0, 1, 50));
        var canvas = Scenes.Canvas().transform;
        var c = Obj("CutsceneCamera");
        c.AddComponent<Camera>();
        // player, camera_start and the caption fields are assigned after Wire, so the script sees
        // the real player, its camera and the caption panel instead of the empty objects Wire
        // created.
        var s = Wire(c.AddComponent<start_catscene>());
        s.player = player;
        s.camera_start = player.transform.Find("Camera").gameObject;
        s.dialog = Scenes.Panel("Caption", canvas);
        s.text = Scenes.Text("CaptionText", s.dialog.transform, "");
        return s;
    }

    /// <summary>
    /// Timeline with the default language: at 11 s control is off and the HUD, task, camera and
    /// caption are hidden, and by 13 s the first English caption shows.
    /// </summary>
    [Fact]
    public void IntroCutsceneCaptionsThenReturnHandsOverOnce()
    {
        var player = Player(Vector3.zero);
        var s = Cutscene(player);
        var control = player.GetComponent<PlayerController>();
        Host.Run(11f);
        Assert.False(control.enabled);
        // The objects checked here were created active by Wire, so this shows the cutscene hid
        // them.
        Assert.False(s.canvas_deactiv1.activeSelf || s.deactiv4.activeSelf || s.camera_start.activeSelf || s.task.activeSelf || s.dialog.activeSelf);
        Host.Run(2f);
        Assert.True(s.dialog.activeSelf);
        Assert.Equal("The year is 2067. The planet's ecology is ruined, the cities are choking.", Text("CaptionText"));
        // Switching the static language in the middle of the cutscene is expected to make the
        // later captions Russian.
        langue_setting.langue = 0;
        Host.Run(14f);
        Assert.StartsWith("Даже старые жигули", Text("CaptionText"));
        // The text_catscene object is created late, at about 27 s, and the first Return hides it
        // and hands control back while the cutscene camera and caption turn off.
        var images = Wire(Obj("Images").AddComponent<text_catscene>());
        Host.Step();
        Assert.True(images.gameObject.activeSelf);
        Key(KeyCode.Return);
        Assert.False(images.gameObject.activeSelf);
        Assert.True(control.enabled && s.canvas_deactiv1.activeSelf && s.camera_start.activeSelf && s.task.activeSelf);
        Assert.False(s.dialog.activeSelf || s.GetComponent<Camera>().enabled);
        // Disabling control again and pressing Return checks that the hand-over is not repeated:
        // control stays off while the cutscene object keeps running.
        control.enabled = false;
        Key(KeyCode.Return);
        Host.Run(20f);
        Assert.False(control.enabled || s.dialog.activeSelf);
        Assert.True(s.gameObject.activeSelf);
        // The cutscene object is still active 20 s after the Return and has deactivated itself by
        // 46 s after it.
        Host.Run(26f);
        Assert.False(s.gameObject.activeSelf);
    }

    /// <summary>
    /// Without any Return the cutscene hands over on its own at about 67 s, while text_catscene
    /// swaps its images and black_screen fades.
    /// </summary>
    [Fact]
    public void IntroHandsOverAt67WhileImagesSwapAndBlackScreenFades()
    {
        var player = Player(Vector3.zero);
        var s = Cutscene(player);
        var images = Wire(Obj("Images").AddComponent<text_catscene>());
        var black = Obj("Black").AddComponent<black_screen>();
        black.img = Scenes.Panel("BlackImage", Scenes.Canvas().transform).GetComponent<UnityEngine.UI.Image>();
        // With this linear 0 to 1 curve the test expects alpha 0.5 at 5 s and 0 by 13 s. The
        // precision argument 1 compares to one decimal place.
        black.curve = AnimationCurve.Linear(0, 0, 1, 1);
        Host.Run(5f);
        Assert.Equal(0.5f, black.img.color.a, 1);
        Assert.True(images.image1.activeSelf);
        Assert.False(images.image2.activeSelf);
        // Between 5 s and 8 s image1 gives way to image2, and by 13 s the whole images object is
        // hidden.
        Host.Run(3f);
        Assert.False(images.image1.activeSelf);
        Assert.True(images.image2.activeSelf);
        Host.Run(5f);
        Assert.False(images.gameObject.activeSelf);
        Assert.Equal(0f, black.img.color.a, 1);
        // These are switched back on after the images end to check that the cutscene turns them
        // off again within a single step.
        s.canvas_deactiv2.SetActive(true);
        s.camera_start.GetComponent<target_mission>().active_rasst = true;
        Host.Step();
        Assert.False(s.canvas_deactiv2.activeSelf || s.camera_start.GetComponent<target_mission>().active_rasst);
        // Elapsed time is 5 + 3 + 5 s, one step, then 53.5 s, about 66.5 s, and control is still
        // off. Another 0.6 s passes 67 s, when control and the task return and the caption hides.
        Host.Run(53.5f);
        Assert.False(player.GetComponent<PlayerController>().enabled);
        Assert.StartsWith("Detective Marcus", Text("CaptionText"));
        Host.Run(0.6f);
        Assert.True(player.GetComponent<PlayerController>().enabled && s.task.activeSelf);
        Assert.False(s.dialog.activeSelf);
    }

    /// <summary>
    /// The tasks object gets the player's camera as camera_start, the TargetZone built by Distance
    /// as its only target, and a looping one-second clip (8000 samples at 8000 Hz) playing on its
    /// music object.
    /// </summary>
    static tasks Tasks(GameObject player)
    {
        var t = Wire(Obj("Tasks").AddComponent<tasks>());
        t.camera_start = Distance(player, new Vector3(0, 1, 50)).gameObject;
        t.targets = new[] { Go("TargetZone") };
        var music = t.music.AddComponent<AudioSource>();
        music.clip = AudioClip.Create("tick", 8000, 1, 8000, false);
        music.loop = true;
        music.Play();
        // The readout starts off so the test can see tasks switch the distance panel on.
        t.camera_start.GetComponent<target_mission>().active_rasst = false;
        return t;
    }

    /// <summary>
    /// task1 and the music show first, and a Return before E changes nothing. E stops the music,
    /// shows task2, the target text, the dialog and the distance panel, and sets rasst on the zone.
    /// Each Return after that moves to task3 and then deactivates tasks.
    /// </summary>
    [Fact]
    public void TasksStepOnEReturnReturn()
    {
        var t = Tasks(Player(Vector3.zero));
        Host.Step();
        Assert.True(t.task1.activeSelf && t.music.GetComponent<AudioSource>().isPlaying);
        Assert.False(t.task2.activeSelf || t.task3.activeSelf || t.dialog.activeSelf || Go("DistancePanel").activeSelf);
        Key(KeyCode.Return);
        Assert.False(t.task3.activeSelf);
        Key(KeyCode.E);
        Host.Step();
        Assert.False(t.task1.activeSelf || t.music.GetComponent<AudioSource>().isPlaying);
        Assert.True(t.task2.activeSelf && t.text_target.activeSelf && t.dialog.activeSelf && Go("DistancePanel").activeSelf);
        Assert.True(Find<target_menu>("TargetZone").rasst);
        Key(KeyCode.Return);
        Assert.True(t.task3.activeSelf);
        Assert.False(t.task2.activeSelf);
        Key(KeyCode.Return);
        Assert.False(t.gameObject.activeSelf);
    }

    /// <summary>
    /// A Return outside the zone keeps the marker at z 200. Inside, Return moves the marker to
    /// vector_position and shows the whole-metre distance in the current language. P hides the
    /// readout and sets block_rasst, and a second P clears it.
    /// </summary>
    [Fact]
    public void TargetMenuSetsDestinationAndDistanceShowsUntilNear()
    {
        var player = Player(Vector3.zero);
        var t = Distance(player, new Vector3(0, 1, 4));
        var menu = Find<target_menu>("TargetZone");
        t.active_rasst = false;
        Key(KeyCode.Return);
        Assert.Equal(new Vector3(0, 0, 200), t.target.transform.position);
        Walk(1, 1f);
        Assert.True(menu.target_podsv.activeSelf);
        // Offsetting from the camera itself makes the distance exactly 20.4 m, which is shown as
        // 20. The later 4.4 m offset is shown as 4.
        menu.vector_position = t.transform.position + new Vector3(0, 0, 20.4f);
        Key(KeyCode.Return);
        Host.Step();
        Assert.Equal(menu.vector_position, t.target.transform.position);
        Assert.Equal("Target distance: 20m", Text("DistanceText"));
        Assert.True(t.panel.activeSelf && t.target.activeSelf);
        langue_setting.langue = 0;
        Host.Step();
        Assert.Equal("Расстояние до цели: 20м", Text("DistanceText"));
        Key(KeyCode.P);
        Host.Run(0.1f);
        Assert.False(t.panel.activeSelf || t.active_rasst);
        Assert.True(menu.block_rasst);
        Key(KeyCode.P);
        Assert.False(menu.block_rasst);
        menu.vector_position = t.transform.position + new Vector3(0, 0, 4.4f);
        Key(KeyCode.Return);
        Host.Step();
        Assert.Equal("Расстояние до цели: 4м", Text("DistanceText"));
        // Walking on toward a destination about 4 m ahead clears the panel, the marker, rasst and
        // the highlight.
        Walk(1, 1f);
        Assert.False(t.panel.activeSelf || t.target.activeSelf || menu.rasst || menu.target_podsv.activeSelf);
    }

    /// <summary>
    /// Drone goals are 2 and 4, and they appear as the denominators 1/2 and 1/4 in the texts below.
    /// </summary>
    static mission_complete Missions()
    {
        var m = Wire(Obj("Missions").AddComponent<mission_complete>());
        m.drons_mis1 = 2;
        m.drons_mis2 = 4;
        var d = Obj("DroneText").AddComponent<dron_text_script>();
        // The notice text sits under text_dron, so the test reads it as DroneCount and sees it
        // hidden together with text_dron.
        d.text = Scenes.Text("DroneCount", m.text_dron.transform, "");
        return m;
    }

    /// <summary>
    /// The name equals the tag so Go and Find reach it. The kinematic rigidbody lets the object
    /// fire zone triggers when its position is set directly, without the player.
    /// </summary>
    static GameObject Mover(string tag, Vector3 at)
    {
        var g = Obj(tag);
        g.tag = tag;
        g.transform.position = at;
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>().isKinematic = true;
        return g;
    }

    /// <summary>
    /// Uses reflection to fill the ten public fields message1 to message10 plus suffix ("" or
    /// "eng"). value(i) supplies each field, so npc_dialogs gets string arrays and dialog_hit_cars
    /// single strings. A missing field name makes GetField return null and the call throw.
    /// </summary>
    static void Lines(Component c, string suffix, System.Func<int, object> value)
    {
        for (int i = 1; i <= 10; i++) c.GetType().GetField("message" + i + suffix).SetValue(c, value(i));
    }

    /// <summary>
    /// With dron set, the single line's Return closes the dialog and turns the object off. It also
    /// raises drons to 1, saves Drons as 1 and shows the 1/2 notice, which is gone 5 s later while
    /// the count stays 1.
    /// </summary>
    [Fact]
    public void DroneDialogCountsOneDroneShowsTheNoticeAndSaves()
    {
        Player(Vector3.zero);
        var m = Missions();
        var d = Dialog(Zone<Transform>("Dialog", new Vector3(0, 1, 4)), "Drone");
        d.dron = true;
        Walk(1, 1f);
        Assert.Equal("Drone", Text("DialogText"));
        Assert.Equal(0, m.drons);
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.False(d.text.activeSelf || d.gameObject.activeSelf);
        Assert.Equal(1, m.drons);
        Assert.Equal(1, PlayerPrefs.GetInt("Drons"));
        Assert.True(m.text_dron.activeSelf);
        Assert.Equal("Drone assembled! Total collected 1/2", Text("DroneCount"));
        Host.Run(5f);
        Assert.Equal(1, m.drons);
        Assert.False(m.text_dron.activeSelf);
    }

    [Fact]
    public void CarDialogPagesForTheCarAndSwitchesItsTargets()
    {
        var player = Player(Vector3.zero);
        var t = Distance(player, new Vector3(0, 1, 50));
        var menu = Find<target_menu>("TargetZone");
        var m = Missions();
        var d = Zone<dialog_system_car>("CarDialog", new Vector3(10, 1, 4));
        d.text = Scenes.Panel("CarPanel", Scenes.Canvas().transform);
        d.text_dialog = Scenes.Text("CarText", d.text.transform, "");
        d.message = new[] { "Машина 0", "Машина 1" };
        d.messageeng = new[] { "Car 0", "Car 1" };
        d.targets = new[] { menu.gameObject };
        d.camera_start = t.gameObject;
        d.dron = true;
        var car = Mover("car_player", new Vector3(10, 0.5f, 0));
        Host.Step();
        // The player is disabled so that only the car_player object can be inside the car zone.
        player.SetActive(false);
        // z 3.5 puts the car's unit box inside the zone's z range of 3 to 5.
        car.transform.position = new Vector3(10, 0.5f, 3.5f);
        Host.Run(0.1f);
        Assert.True(d.text.activeSelf && menu.block_car);
        // Entering with the car sets block_car and clears every distance flag on the zone and the
        // readout.
        Assert.False(menu.rasst || menu.block_rasst || t.active_rasst);
        Assert.Equal("Car 0", Text("CarText"));
        Key(KeyCode.Return);
        Assert.Equal("Car 1", Text("CarText"));
        // Return is pressed after the car has left, and numberDialog stays 1, so paging needs the
        // car inside.
        car.transform.position = new Vector3(10, 0.5f, 0);
        Host.Run(0.1f);
        Key(KeyCode.Return);
        Assert.Equal(1, d.numberDialog);
        car.transform.position = new Vector3(10, 0.5f, 3.5f);
        Host.Run(0.1f);
        // Return on the last line closes the dialog, counts one drone and sets drons_text.
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.False(d.text.activeSelf || d.gameObject.activeSelf);
        Assert.Equal(1, m.drons);
        Assert.True(m.drons_text);
    }

    /// <summary>
    /// Before the observer enters, Return leaves numberDialog at 0. On entry the first line of one
    /// of the ten talks is chosen at random, such as E7.0, and Return continues that same talk.
    /// Leaving resets the line to 0, and with langue 0 a Russian talk is chosen.
    /// </summary>
    [Fact]
    public void NpcDialogShowsARandomTalkToTheObserverLineByLine()
    {
        var n = Zone<npc_dialogs>("Npc", new Vector3(0, 1, 4));
        n.text = Scenes.Panel("NpcPanel", Scenes.Canvas().transform);
        n.text_dialog = Scenes.Text("NpcText", n.text.transform, "");
        Lines(n, "", i => new[] { "R" + i + ".0", "R" + i + ".1" });
        Lines(n, "eng", i => new[] { "E" + i + ".0", "E" + i + ".1" });
        var observer = Mover("obzor_npc", Vector3.zero);
        Host.Step();
        Key(KeyCode.Return);
        Assert.Equal(0, n.numberDialog);
        observer.transform.position = new Vector3(0, 0.5f, 3.5f);
        Host.Run(0.1f);
        var line = Text("NpcText");
        Assert.Matches(@"^E([1-9]|10)\.0$", line);
        Assert.True(n.text.activeSelf);
        Key(KeyCode.Return);
        // Replacing .0 with .1 checks that the second line comes from the same randomly chosen
        // talk.
        Assert.Equal(line.Replace(".0", ".1"), Text("NpcText"));
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.False(n.text.activeSelf);
        observer.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.Equal(0, n.numberDialog);
        langue_setting.langue = 0;
        observer.transform.position = new Vector3(0, 0.5f, 3.5f);
        Host.Run(0.1f);
        Assert.Matches(@"^R([1-9]|10)\.0$", Text("NpcText"));
    }

    /// <summary>
    /// The remark appears only on a qualifying hit, shows a random English line and hides after 3
    /// s.
    /// </summary>
    [Fact]
    public void HitRemarkShowsForThreeSecondsOnAHitFastEnough()
    {
        Obj("HitDetector").AddComponent<hit_detector>();
        var d = Zone<dialog_hit_cars>("HitRemarks", new Vector3(0, 1, 4));
        d.text = Scenes.Panel("HitPanel", Scenes.Canvas().transform);
        d.text_dialog = Scenes.Text("HitText", d.text.transform, "");
        Lines(d, "", i => "R" + i);
        Lines(d, "eng", i => "E" + i);
        d.text.SetActive(false);
        var car = Mover("hit", Vector3.zero);
        var npc = Mover("hit2", Vector3.zero);
        // At 15 the car entering alone shows nothing, and the remark appears only once the hit2
        // object overlaps the car.
        hit_detector.speed_active = 15;
        Host.Step();
        car.transform.position = new Vector3(0, 0.5f, 3.5f);
        Host.Run(0.1f);
        Assert.False(d.text.activeSelf);
        npc.transform.position = car.transform.position;
        Host.Run(0.1f);
        Assert.True(d.text.activeSelf);
        Assert.Matches(@"^E([1-9]|10)$", Text("HitText"));
        Host.Run(3f);
        Assert.False(d.text.activeSelf);
        npc.transform.position = car.transform.position = Vector3.zero;
        // At 25, the car entering the zone alone is enough to show the remark.
        hit_detector.speed_active = 25;
        Host.Run(0.1f);
        car.transform.position = new Vector3(0, 0.5f, 3.5f);
        Host.Run(0.1f);
        Assert.True(d.text.activeSelf);
    }

    /// <summary>
    /// dialog_wan shows L0 on the first step with both of its follow-up objects hidden, and it
    /// turns itself off after the last line.
    /// </summary>
    [Fact]
    public void DialogWanPagesOnReturnAndRestartHoldsDialogsAtLineZero()
    {
        var w = Wire(Obj("Wan").AddComponent<dialog_wan>());
        w.text_dialog = Scenes.Text("WanText", Scenes.Canvas().transform, "");
        w.message = new[] { "Р0", "Р1" };
        w.messageeng = new[] { "L0", "L1" };
        Host.Step();
        Assert.Equal("L0", Text("WanText"));
        Assert.False(w.dialogs_ost.activeSelf || w.dialogs_ost2.activeSelf);
        Key(KeyCode.Return);
        Assert.Equal("L1", Text("WanText"));
        Key(KeyCode.Return);
        Assert.False(w.gameObject.activeSelf);

        Player(Vector3.zero);
        var d = Dialog(Zone<Transform>("Dialog", new Vector3(0, 1, 4)), "Line 0", "Line 1");
        Walk(1, 1f);
        dialog_restart.restart = true;
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.Equal(0, d.numberDialog);
        Assert.Equal("Line 0", Text("DialogText"));
        dialog_restart.restart = false;
        Key(KeyCode.Return);
        Assert.Equal("Line 1", Text("DialogText"));
    }

    /// <summary>
    /// Zones are named Checkpoint plus z, so the end dialog's text reads Checkpoint16Text.
    /// </summary>
    static trigger_mission_complete Checkpoint(float z, int stage1, int stage2, int stage3)
    {
        var c = Zone<trigger_mission_complete>("Checkpoint" + z, new Vector3(0, 1, z));
        c.mission_complete1 = stage1;
        c.mission_complete2 = stage2;
        c.mission_complete3 = stage3;
        return c;
    }

    /// <summary>
    /// Teleports the player rather than walking, then runs 0.1 s so that the trigger callbacks
    /// fire.
    /// </summary>
    static void At(GameObject player, float z)
    {
        player.transform.position = new Vector3(0, 0, z);
        Host.Run(0.1f);
    }

    /// <summary>
    /// The first checkpoint's stage 2 is 0 and mis_complete2, set to 1 beforehand, stays 1. The
    /// second checkpoint's stage 3 is 0 and mis_complete3 keeps the 1 set by the first. So a 0
    /// stage leaves that counter unchanged, while the others take the checkpoint's value.
    /// </summary>
    [Fact]
    public void CheckpointsSetStagesSaveUnlockAndEndTheGame()
    {
        var player = Player(Vector3.zero);
        var m = Missions();
        m.mis_complete2 = 1;
        var first = Checkpoint(4, 1, 0, 1);
        first.mis_complete1_1 = 1;
        first.shlem_complete = first.mission_11 = true;
        first.door_active = Obj("Door", false);
        var second = Checkpoint(10, 6, 2, 0);
        second.chip_complete = true;
        var end = Checkpoint(16, 0, 0, 0);
        end.finish = 1;
        Dialog(end, "End 0", "End 1").remove_dialog = false;
        Walk(1, 1f);
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { m.mis_complete1, m.mis_complete2, m.mis_complete3, m.mis_complete1_1 });
        Assert.True(m.shlem && first.door_active.activeSelf && m.mis2.activeSelf && m.mis3.activeSelf && m.mis4.activeSelf && m.nochip_dialog.activeSelf);
        // All four mission keys are saved as 1 after the first checkpoint.
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { PlayerPrefs.GetInt("Mission"), PlayerPrefs.GetInt("Mission2"), PlayerPrefs.GetInt("Mission3"), PlayerPrefs.GetInt("Mission4") });
        Assert.True(Cp67Achievements.IsUnlocked("ACH_CASE_STARTED") && Cp67Achievements.IsUnlocked("ACH_HELMET"));
        Assert.False(Cp67Achievements.IsUnlocked("ACH_CHIP"));
        Walk(1, 2f);
        Assert.Equal(new[] { 6, 2, 1 }, new[] { m.mis_complete1, m.mis_complete2, m.mis_complete3 });
        Assert.True(m.chip && m.final.activeSelf);
        // Mission and Mission2 still read 1 after the second checkpoint, even though the counters
        // are now 6 and 2.
        Assert.Equal(1, PlayerPrefs.GetInt("Mission"));
        Assert.Equal(1, PlayerPrefs.GetInt("Mission2"));
        Assert.True(Cp67Achievements.IsUnlocked("ACH_CHIP") && Cp67Achievements.IsUnlocked("ACH_ALL_DRONES"));
        Walk(1, 2f);
        Assert.Equal("End 0", Text("Checkpoint16Text"));
        Key(KeyCode.Return);
        Host.Run(0.1f);
        // After the first Return the active scene's name is empty. Only after the second Return,
        // on the last line, is End1 the active scene.
        Assert.Equal("", ActiveScene);
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.Equal("End1", ActiveScene);
    }

    /// <summary>
    /// The activator watches branch vetka of mission_complete between from and to, with mis_1_1 as
    /// an extra condition.
    /// </summary>
    static activator_mis_obj Shown(mission_complete m, int vetka, int from, int to, int mis_1_1 = 0)
    {
        var a = Wire(Obj("Activator").AddComponent<activator_mis_obj>());
        a.missions = m.gameObject;
        a.vetka = vetka;
        a.mis_activator = from;
        a.mis_deactivator = to;
        a.mis_1_1 = mis_1_1;
        return a;
    }

    [Fact]
    public void MarkersStageObjectsAndDroneCountsFollowTheCounters()
    {
        var m = Missions();
        var panels = Obj("DronePanels").AddComponent<dron_text_script>();
        panels.text1 = panels.text2 = true;
        panels.text_mis1 = Scenes.Text("Mis1Drones", panels.transform, "");
        panels.text_mis2 = Scenes.Text("Mis2Drones", panels.transform, "");
        var a1 = Shown(m, 1, 2, 4).object_activation;
        var a2 = Shown(m, 2, 1, 2).object_activation;
        var a3 = Shown(m, 3, 1, 3).object_activation;
        // a11 is on branch 1 from 1 to 5 with mis_1_1 1. It stays off until mis_complete1_1 is
        // also 1.
        var a11 = Shown(m, 1, 1, 5, 1).object_activation;
        var lights = Wire(Obj("Base").AddComponent<mis_obj_activator>());
        lights.missions = m.gameObject;
        // Starting point: branch 1 at 0, branches 2 and 3 at 1, and one drone toward goals of 2
        // and 4.
        m.mis_complete2 = m.mis_complete3 = m.drons = 1;
        Host.Step();
        Assert.True(m.mis1.activeSelf && a2.activeSelf && m.mis9.activeSelf && m.mis9_nocomplete.activeSelf && m.mis7.activeSelf && m.noshlem_dialog.activeSelf);
        // a3 (branch 3, from 1 to 3) is still off with branch 3 at 1, and it turns on only once
        // branch 1 is 2 and the helmet is set.
        Assert.False(a1.activeSelf || a3.activeSelf || a11.activeSelf || m.mis2.activeSelf || m.mis5.activeSelf || m.mis9_complete.activeSelf);
        Assert.Equal("Drones collected: 1/2", Text("Mis1Drones"));
        Assert.Equal("Drones collected: 1/4", Text("Mis2Drones"));
        m.mis_complete1 = 2;
        m.shlem = true;
        Host.Step();
        Assert.True(a1.activeSelf && a3.activeSelf && m.mis5.activeSelf && m.mis6.activeSelf && m.nochip_dialog.activeSelf);
        Assert.False(a11.activeSelf || m.mis4.activeSelf);
        m.mis_complete1_1 = 1;
        // Four drones meet the second goal. After the two steps below, mis_complete2 has advanced
        // to 2 without being set, which turns off a2 (branch 2, ending at 2).
        m.drons = 4;
        m.chip = true;
        Host.Step();
        Host.Step();
        Assert.Equal(2, m.mis_complete2);
        Assert.True(a11.activeSelf && m.mis4.activeSelf && m.mis10.activeSelf && m.mis10_complete.activeSelf && m.mission11_complete.activeSelf);
        Assert.False(a2.activeSelf || m.mis9_complete.activeSelf || m.mis9_nocomplete.activeSelf);
        m.mis_complete1 = 5;
        Host.Step();
        // At branch 1 = 5, a1 (ending at 4) is off and the base shows svet1.
        Assert.True(lights.svet1.activeSelf && m.mis11.activeSelf && m.mis12.activeSelf && m.tramplin.activeSelf);
        Assert.False(a1.activeSelf || lights.svet2.activeSelf);
        m.mis_complete1 = 6;
        Host.Step();
        Assert.True(lights.svet1.activeSelf && m.final.activeSelf);
        Assert.False(a11.activeSelf || m.mis12_2.activeSelf);
        // With sirena set, the base swaps svet1 for svet2.
        lights.sirena = true;
        Host.Step();
        Assert.True(lights.svet2.activeSelf);
        Assert.False(lights.svet1.activeSelf);
    }

    /// <summary>
    /// The player starts at z -10, outside every zone, and is teleported from zone to zone with At.
    /// </summary>
    [Fact]
    public void MissionTriggersAnswerThePlayer()
    {
        var player = Player(new Vector3(0, 0, -10));
        var grille = Wire(Zone<mission_detective>("Grille", new Vector3(0, 1, 4)));
        grille.mission_number = grille.submission_number = 1;
        var vent = Wire(Zone<mission_detective>("Vent", new Vector3(0, 1, 10)));
        vent.mission_number = 1;
        vent.submission_number = 2;
        Dialog(vent, "Vent 0", "Vent 1");
        var local = Wire(Zone<local_mission>("Local", new Vector3(0, 1, 16)));
        var desc = Wire(Zone<mis_desc>("Desc", new Vector3(0, 1, 22)));
        desc.text = Scenes.Text("DescText", desc.Text_obj.transform, "");
        desc.message = "Найти чип";
        desc.message_eng = "Find the chip";
        var siren = Wire(Zone<mis_obj_activator>("SirenSwitch", new Vector3(0, 1, 28)));
        siren.activator = true;
        siren.missions = Missions().gameObject;
        var warbase = Wire(Obj("Warbase").AddComponent<mis_obj_activator>());
        warbase.missions = siren.missions;
        siren.warbase = warbase.gameObject;
        Host.Step();
        // mission_detective shows the grille only once entered, and that also hides the
        // screwdriver object.
        Assert.False(grille.reshetka.activeSelf);
        Assert.True(grille.otverka_obj.activeSelf && grille.reshetka_obj.activeSelf);
        At(player, 3.5f);
        Assert.True(grille.reshetka.activeSelf);
        Assert.False(grille.otverka_obj.activeSelf);
        // Entering the second stage at z 10 turns off the first-stage object and shows the vent's
        // grille, which the dialog's Return then removes.
        At(player, 9.5f);
        Assert.False(grille.gameObject.activeSelf);
        Assert.True(vent.reshetka_obj.activeSelf);
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.False(vent.reshetka_obj.activeSelf);
        local.dialog1.SetActive(true);
        local.dialog2.SetActive(false);
        At(player, 15.5f);
        Assert.False(local.dialog1.activeSelf);
        Assert.True(local.dialog2.activeSelf);
        // Text_obj is hidden by hand so that its appearance comes from entering the zone. The
        // English message is chosen under the default language.
        desc.Text_obj.SetActive(false);
        At(player, 21.5f);
        Assert.True(desc.Text_obj.activeSelf);
        Assert.Equal("Find the chip", Text("DescText"));
        // z 25 lies past the zone's range of 21 to 23, so this checks that leaving hides the
        // description.
        At(player, 25f);
        Assert.False(desc.Text_obj.activeSelf);
        // The switch sets sirena on the warbase activator it points to, not on itself.
        At(player, 27.5f);
        Assert.True(warbase.sirena);
        Assert.False(siren.sirena);
    }

    /// <summary>
    /// Populates the scene registered as NewController. Car i is set to (10·i, 0, 30) and the
    /// resume target to (5, 0, -5), and the checkpoint at z 4 sets branch 1 to 2 and branch 2 to 1.
    /// </summary>
    static void Game()
    {
        var player = Player(Vector3.zero);
        var m = Missions();
        var l = Wire(Obj("Load").AddComponent<load_deactiv>());
        l.player = player;
        l.camera_start = Distance(player, new Vector3(0, 1, 50)).gameObject;
        l.target.transform.position = new Vector3(5, 0, -5);
        for (int i = 1; i <= 6; i++) typeof(load_deactiv).GetField("car" + i).SetValue(l, new Vector3(i * 10, 0, 30));
        Checkpoint(4, 2, 1, 0);
    }

    [Fact]
    public void SavedGameResumesThroughMenuLoadingAndLoadDeactiv()
    {
        Host.AddScene("NewController", Game);
        SceneManager.LoadScene("NewController");
        Host.Step();
        var l = Find<load_deactiv>("Load");
        // A fresh load keeps the intro objects showing and car3 at the origin.
        Assert.True(l.deactiv1.activeSelf && l.dialog1.activeSelf);
        Assert.Equal(Vector3.zero, l.car3_obj.transform.position);
        // Drons is written to prefs directly and comes back as the drone count 3 after resuming.
        PlayerPrefs.SetInt("Drons", 3);
        Walk(1, 1f);
        Assert.Equal(2, PlayerPrefs.GetInt("Mission"));
        SceneManager.LoadScene("menu");
        Host.Step();
        // Resuming from the menu takes up to 1.1 s before NewController is active again.
        Click("onClickPlay1");
        Host.Run(1.1f);
        Assert.Equal("NewController", ActiveScene);
        var m = Find<mission_complete>("Missions");
        l = Find<load_deactiv>("Load");
        Assert.Equal(new[] { 2, 1, 3 }, new[] { m.mis_complete1, m.mis_complete2, m.drons });
        Assert.False(l.deactiv1.activeSelf || l.deactiv4.activeSelf || l.dialog1.activeSelf || l.camera_start.GetComponent<target_mission>().active_rasst);
        // Car 3 is placed at (30, 0, 30), and the player is moved to the target position.
        Assert.Equal(new Vector3(30, 0, 30), l.car3_obj.transform.position);
        Assert.Equal(new Vector3(5, 0, -5), l.player.transform.position);
    }

    /// <summary>
    /// Builds a reload_scene zone for the given mission, with the player found by name, a teleport
    /// point at z -20, a warbase activator bound to the mission counter, and cars at (10·i, 0, 30).
    /// </summary>
    static reload_scene Fail(int mission, float z, mission_complete m)
    {
        var r = Wire(Zone<reload_scene>("Fail" + mission, new Vector3(0, 1, z)));
        r.mission_number = mission;
        r.player = Go("Player");
        r.teleport_mission.transform.position = new Vector3(0, 0, -20);
        Wire(r.warbase.AddComponent<mis_obj_activator>()).missions = m.gameObject;
        for (int i = 1; i <= 6; i++) typeof(reload_scene).GetField("car" + i).SetValue(r, new Vector3(i * 10, 0, 30));
        return r;
    }

    [Fact]
    public void FailedMissionsSendThePlayerBackAndRestoreState()
    {
        var player = Player(new Vector3(0, 0, -10));
        var m = Missions();
        m.chip = true;
        var r11 = Fail(11, 4, m);
        var d = Dialog(r11, "Caught");
        d.remove_dialog = false;
        var r12 = Fail(12, 10, m);
        r12.warbase.GetComponent<mis_obj_activator>().sirena = true;
        Host.Step();
        At(player, 3.5f);
        Assert.True(r11.door_noactive.activeSelf);
        // Entering the mission-11 zone shows the closed door but doesn't move the player. The
        // teleport waits for the dialog's Return.
        Assert.Equal(3.5f, player.transform.position.z);
        Key(KeyCode.Return);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(0, 0, -20), player.transform.position);
        Assert.True(dialog_restart.restart && r11.text_mission11.activeSelf);
        Assert.Equal(0, d.numberDialog);
        // The chip survives 4.5 s but is lost by 5 s, when restart clears, the door and message
        // hide, and car 6 is back at (60, 0, 30).
        Host.Run(4.5f);
        Assert.True(m.chip && r11.text_mission11.activeSelf);
        Host.Run(0.5f);
        Assert.False(dialog_restart.restart || m.chip || r11.door_noactive.activeSelf || r11.text_mission11.activeSelf);
        Assert.Equal(new Vector3(60, 0, 30), r11.car6_obj.transform.position);
        At(player, 9.5f);
        // With the warbase siren on, entering the mission-12 zone teleports the player at once,
        // without any Return.
        Assert.Equal(new Vector3(0, 0, -20), player.transform.position);
        // Setting branch 1 to 6 starts the mission-12 failure: restart is set, branch 1 is put
        // back to 5 and the siren turns off.
        m.mis_complete1 = 6;
        Host.Step();
        Assert.True(dialog_restart.restart && r12.text_mission12.activeSelf && r12.mis12_2.activeSelf);
        Assert.Equal(5, m.mis_complete1);
        Assert.False(r12.warbase.GetComponent<mis_obj_activator>().sirena);
        Host.Run(5f);
        Assert.False(dialog_restart.restart || r12.text_mission12.activeSelf);
        // After 5 s the restart has ended, and cars 4 and 5 face 90 degrees about y. The precision
        // argument 3 compares to three decimal places.
        Assert.Equal(90f, r12.car4_obj.transform.eulerAngles.y, 3);
        Assert.Equal(90f, r12.car5_obj.transform.eulerAngles.y, 3);
    }

    /// <summary>
    /// Uses the booted scene's own HomeLocker and Car4.
    /// </summary>
    [Fact]
    public void HomeLockerTeleportsThePlayerHomeAndPutsTheCarsBack()
    {
        Host.Boot("NewController");
        var player = Go("Player");
        var tp = Find<teleport_to_home>("HomeLocker");
        var car = Go("Car4");
        var start = car.transform.position;
        Host.Step();
        Assert.False(tp.text.activeSelf);
        car.transform.position = new Vector3(100, 0, 100);
        player.transform.position = new Vector3(8, 0, 5);
        Walk(1, 0.6f);
        // Walking from (8, 0, 5) for 0.6 s ends at z between -10 and -9.5, so the player has been
        // teleported home.
        Assert.InRange(player.transform.position.z, -10f, -9.5f);
        Assert.True(tp.text.activeSelf);
        // The notice appears at once, but the car has not yet been moved back.
        Assert.NotEqual(start, car.transform.position);
        // Within 1.1 s the notice hides and Car4 is back at its start, facing 90 degrees.
        Host.Run(1.1f);
        Assert.False(tp.text.activeSelf);
        Assert.Equal(start, car.transform.position);
        Assert.Equal(90f, car.transform.eulerAngles.y, 3);
        car.transform.position = new Vector3(100, 0, 100);
        // Setting poscar restores the car within 0.05 s, after which the flag is cleared.
        tp.poscar = true;
        Host.Run(0.05f);
        Assert.Equal(start, car.transform.position);
        Assert.False(tp.poscar);
    }
}
