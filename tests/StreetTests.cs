/*
 * Runs the street behaviours of the city in simulated play: path cars and their sectors,
 * collisions, crossings, the drivable player car, horn and flashlight, trigger zones, radio, free
 * camera, a TMP dropdown sample and the off-screen indicator maths. Each test builds its scene
 * from bare GameObjects with the helper factories, advances simulated time with Host.Run or
 * Host.Step, and then asserts on component state, positions and GUI labels. Zone and Child supply
 * the tagged trigger colliders that game components react to. Sector and Car assemble a traffic
 * sector with one car in it. Shown and Horn read the two car states most tests check.
 */
using System.Collections.Generic;
using System.Reflection;
using BrataVel.OffScreenIndicator;
using PathCreation;
using PathCreation.Examples;
using SYMETIA;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StreetTests : GameTest
{
    /// <summary>
    /// Makes a tagged cubic trigger of edge size at a world position. With body true it adds a
    /// kinematic Rigidbody, because Unity fires trigger events only when at least one side has a
    /// Rigidbody. With body false the zone relies on the other collider having one.
    /// </summary>
    static GameObject Zone(string name, string tag, Vector3 position, float size, bool body = true)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * size;
        if (body) go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    /// <summary>
    /// Adds a box collider child at a local offset. SetParent with false keeps the local transform,
    /// so local is measured from the parent and the child moves with it.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 local, Vector3 size, bool trigger = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    // A traffic sector (deactivator_npc around its cars), seen by a camera_on zone when asked.
    static deactivator_npc Sector(bool seen = true)
    {
        // The sector trigger is 400 wide and has no Rigidbody, so it overlaps every zone in these
        // tests and gets its events through the zones' kinematic bodies.
        var d = Zone("Sector", "Untagged", Vector3.zero, 400, false).AddComponent<deactivator_npc>();
        d.no_activator = true;
        d.mySector = new GameObject("Houses");
        // A 40-unit camera_on zone at the origin puts the sector in view. Passing false leaves it
        // unseen, so a test can add its own camera zone.
        if (seen) Zone("CameraOn", "camera_on", Vector3.zero, 40);
        return d;
    }

    // A path car as the scene holds it: follower, spawn_cars, body "Vehicle2", look-ahead, hit trigger.
    static PathFollower Car(string name, deactivator_npc sector, float x, bool npc)
    {
        // Each car gets its own straight 300-unit path along +z starting at x, so cars at
        // different x never share a lane.
        var path = new GameObject(name + "Path").AddComponent<PathCreator>();
        path.path = new VertexPath(new[] { new Vector3(x, 0, 0), new Vector3(x, 0, 300) }, false);
        var car = new GameObject(name);
        car.transform.SetParent(sector.transform, false);
        car.transform.position = new Vector3(x, 0, 0);
        var follower = car.AddComponent<PathFollower>();
        follower.pathCreator = path;
        follower.speed = 10;
        follower.npc = npc;
        var spawn = car.AddComponent<spawn_cars>();
        spawn.nextActionTime = 1;
        // The controller is named Dead so the collision test can recognise it on the body Animator
        // after a hit.
        spawn.dead_anim = new RuntimeAnimatorController { name = "Dead" };
        car.AddComponent<Rigidbody>().isKinematic = true;
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        // The AudioSource starts disabled. Horn reads its enabled flag as whether the car is
        // honking.
        car.AddComponent<AudioSource>().enabled = false;
        // Shown looks this child up by the exact name Vehicle2, so renaming it breaks those
        // lookups.
        var body = new GameObject("Vehicle2");
        body.transform.SetParent(car.transform, false);
        body.AddComponent<Animator>();
        // Obzor is centred 4 ahead with a 4-deep box, so its trigger spans z+2 to z+6 in front of
        // the car. It is handed the car as dead.
        Child(car, "Obzor", new Vector3(0, 0, 4), new Vector3(2, 2, 4)).AddComponent<car_obzor>().dead = car;
        // The hit trigger is a little larger than the car's own collider and carries the same npc
        // flag as the follower.
        Child(car, "Hit", Vector3.zero, new Vector3(2.2f, 2, 4.2f)).AddComponent<cars_hit>().npc = npc;
        return follower;
    }

    static bool Shown(PathFollower car) => car.transform.Find("Vehicle2").gameObject.activeSelf;
    static bool Horn(PathFollower car) => car.GetComponent<AudioSource>().enabled;

    [Fact]
    public void PathCarStartsInViewStopsForThePlayerHonksAndHidesOutOfView()
    {
        var sector = Sector();
        var car = Car("Car", sector, 0, false);
        var player = Scenes.Player(new Vector3(0, 0, 12));
        // After half a second the car must be visible with its collider on, the sector not
        // deactivated, and the car still at z 0.
        Host.Run(0.5f);
        Assert.True(Shown(car));
        Assert.True(car.GetComponent<BoxCollider>().enabled);
        Assert.False(sector.deactivation);
        Assert.Equal(0f, car.transform.position.z);

        // Worked case: the look-ahead spans z+2 to z+6 and the player stands at z 12. At speed 10
        // the car meets the player with its nose near z 6, so the test expects it stopped between
        // 4 and 7 and honking.
        Host.Run(1.5f);
        float z = car.transform.position.z;
        Assert.InRange(z, 4f, 7f);
        Assert.True(Horn(car));
        Host.Run(0.5f);
        // A further half second must not move the car, because the stop holds while the player
        // stays in front.
        Assert.Equal(z, car.transform.position.z);

        // Moving the player 50 to the side clears the look-ahead. Within a second the horn stops
        // and the car has driven on more than 5 units.
        player.transform.position = new Vector3(50, 0, 0);
        Host.Run(1f);
        Assert.False(Horn(car));
        Assert.True(car.transform.position.z > z + 5);
        // Past z 25 the car has left the 40-unit camera_on zone, whose edge is at z 20. The test
        // expects the body and collider to be hidden while the follower stays enabled.
        Host.Run(2f);
        Assert.True(car.transform.position.z > 25);
        Assert.False(Shown(car));
        Assert.False(car.GetComponent<BoxCollider>().enabled);
        Assert.True(car.enabled);
    }

    [Fact]
    public void CarTriggerStopsOnlyNpcCarsAndNpcCarsDoNotHonk()
    {
        var sector = Sector();
        var npc = Car("Npc", sector, 0, true);
        var car = Car("Car", sector, 10, false);
        // Each car_trigger is a 1-unit box at z 12 with no body, so it fires only through the
        // cars' kinematic Rigidbodies.
        Zone("NpcStop", "car_trigger", new Vector3(0, 0, 12), 1, false);
        Zone("CarStop", "car_trigger", new Vector3(10, 0, 12), 1, false);
        // After 3 s the npc car is held between 4 and 7 by its trigger, while the non-npc car
        // drives through its own trigger and passes z 15.
        Host.Run(3f);
        Assert.InRange(npc.transform.position.z, 4f, 7f);
        Assert.True(car.transform.position.z > 15);

        // A player 5 ahead of the stopped npc car sits inside its look-ahead, yet the npc car must
        // stay silent.
        Scenes.Player(npc.transform.position + new Vector3(0, 0, 5));
        Host.Run(0.5f);
        Assert.InRange(npc.transform.position.z, 4f, 7f);
        Assert.False(Horn(npc));
    }

    [Fact]
    public void CarsHitHandsCarsToPhysicsByTheHitFlags()
    {
        var sector = Sector();
        var car = Car("Car", sector, 0, false);
        var npc = Car("Npc", sector, 10, true);
        new GameObject("HitDetector").AddComponent<hit_detector>();
        // speed_active is static. At 15 the assertions expect hit_detector.hit to stay false.
        hit_detector.speed_active = 15;
        Host.Run(0.2f);
        // Each car_trigger_player zone appears on top of a car, and its kinematic body enters that
        // car's hit trigger.
        var hitter = Zone("PlayerCar", "car_trigger_player", Vector3.zero, 1);
        var hitter2 = Zone("PlayerCar2", "car_trigger_player", new Vector3(10, 0, 0), 1);
        Host.Run(0.1f);
        // At speed 15 only the npc car is handed to physics. Its body turns non-kinematic, its
        // follower stops, it is marked dead, its Animator gets the Dead controller and its Obzor
        // collider is disabled. The non-npc car stays kinematic.
        Assert.False(hit_detector.hit);
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(npc.GetComponent<Rigidbody>().isKinematic);
        Assert.False(npc.enabled);
        Assert.True(npc.GetComponent<spawn_cars>().dead);
        Assert.Equal("Dead", npc.GetComponentInChildren<Animator>().runtimeAnimatorController.name);
        Assert.False(npc.transform.Find("Obzor").GetComponent<BoxCollider>().enabled);

        // Moving the first hitter away and back makes it enter the trigger again, so the enter
        // event fires at the new speed of 25.
        hit_detector.speed_active = 25;
        hitter.transform.position = new Vector3(0, 0, -50);
        Host.Run(0.1f);
        hitter.transform.position = Vector3.zero;
        Host.Run(0.1f);
        // At speed 25 hit becomes true and even the non-npc car is released to physics, but it is
        // not marked dead.
        Assert.True(hit_detector.hit);
        Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(car.enabled);
        Assert.False(car.GetComponent<spawn_cars>().dead);
    }

    [Fact]
    public void SectorHidesInDeactivatorZoneUnlessSeenWakesOnItsCycleAndHoldsItsCars()
    {
        var sector = Sector(false);
        var car = Car("Car", sector, 0, false);
        // A 10-unit deactivator zone over an unseen sector hides mySector and sets deactivation.
        // The car's spawn_cars timer stays at 0.
        var far = Zone("Far", "deactivator", Vector3.zero, 10);
        Host.Run(0.2f);
        Assert.False(sector.mySector.activeSelf);
        Assert.True(sector.deactivation);
        Assert.Equal(0f, car.GetComponent<spawn_cars>().timer);

        // A camera_on zone wins over the deactivator: the sector shows again, and hides again once
        // the camera zone moves 500 away.
        var cam = Zone("CameraOn", "camera_on", Vector3.zero, 10);
        Host.Run(0.2f);
        Assert.True(sector.mySector.activeSelf);
        Assert.False(sector.deactivation);
        cam.transform.position = new Vector3(0, 0, 500);
        Host.Run(0.2f);
        Assert.False(sector.mySector.activeSelf);

        // With the deactivator moved away and no_activator cleared, the test expects the sector to
        // come back on by itself within about 10 seconds. The car must still be at z 0.
        far.transform.position = new Vector3(0, 0, 500);
        sector.no_activator = false;
        Host.Run(10.2f);
        Assert.True(sector.mySector.activeSelf);
        Assert.Equal(0f, car.transform.position.z);
    }

    [Fact]
    public void CrossingBlockerSwitchesOnItsPeriodAndTrafficOptionTurnsTrafficOff()
    {
        var car = Car("Car", Sector(), 0, false);
        // The blocker starts at (10,0,12) over the other lane. Its pos is (0,0,12), in this car's
        // lane, and it switches with period 1.5.
        var blocker = Zone("Crossing", "car_stop", new Vector3(10, 0, 12), 1, false).AddComponent<perekrestok_stop>();
        blocker.period = 1.5f;
        blocker.pos = new Vector3(0, 0, 12);
        var traffic = new GameObject("Traffic").AddComponent<traffic_option>();
        // Timeline: by 2 s the blocker sits at pos. By 2.9 s the car is held between 4 and 7. By
        // 3.9 s the blocker is back at its start and the car has moved on past 8.
        Host.Run(2f);
        Assert.Equal(blocker.pos, blocker.transform.position);
        Assert.True(traffic.gameObject.activeSelf);
        Host.Run(0.9f);
        Assert.InRange(car.transform.position.z, 4f, 7f);
        Host.Run(1f);
        Assert.Equal(new Vector3(10, 0, 12), blocker.transform.position);
        Assert.True(car.transform.position.z > 8);

        // traffic is static. Setting it to 0 deactivates the traffic_option object within one
        // step.
        traffic_option.traffic = 0;
        Host.Step();
        Assert.False(traffic.gameObject.activeSelf);
    }

    [Fact]
    public void CarIsEnteredDrivenLitSentHomeAndLeft()
    {
        // Loads NewController to get the real Player, HUD, chase camera and Car1, then builds a
        // drivable car 40 ahead of the origin.
        SceneManager.LoadScene("NewController");
        Host.Step();
        var player = Go("Player");
        new GameObject("HitDetector").AddComponent<hit_detector>();
        var car = new GameObject("PlayerCar") { tag = "car" };
        car.transform.position = new Vector3(0, 0.5f, 40);
        var rb = car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.4f, 4);
        new GameObject("LADA_body").transform.SetParent(car.transform, false);
        // Wheels are created with x -0.8 first, then front z 1.3 before rear z -1.3. So wheels[0]
        // is a front wheel and wheels[1] a rear wheel on the same side.
        foreach (var x in new[] { -0.8f, 0.8f })
            foreach (var z in new[] { 1.3f, -1.3f })
                Child(car, "Wheel", new Vector3(x, 0, z), Vector3.one).AddComponent<WheelCollider>();
        var ms = car.AddComponent<MSVehicleControllerFree>();
        ms.lights = new GameObject("Headlights");
        ms.lights.transform.SetParent(car.transform, false);
        ms.teleport = new GameObject("CarHome");
        ms.teleport.transform.position = new Vector3(30, 0.5f, -30);
        var watcher = car.AddComponent<Cp67ZhiguliWatcher>();
        // The hint zone is 8 wide around the car. Its text starts hidden, and the test expects it
        // shown after 0.1 s.
        var hint = Zone("EnterHint", "Untagged", car.transform.position, 8, false).AddComponent<vehicle_mouse>();
        hint.text = Scenes.Panel("HintText", Go("HUD").transform);
        hint.text.SetActive(false);
        Host.Run(0.1f);
        // The expected body mass is 980, and the lights start off.
        Assert.Equal(980f, rb.mass);
        Assert.False(ms.lights.activeSelf);
        Assert.True(hint.text.activeSelf);

        // E from 10 units away must not enter. From (-1.6,0,40), at the car's left side, it does
        // enter and the player object is deactivated.
        player.transform.position = new Vector3(0, 0, 30);
        Key(KeyCode.E);
        Assert.False(ms.isInsideTheCar);
        player.transform.position = new Vector3(-1.6f, 0, 40);
        Key(KeyCode.E);
        Assert.False(player.activeSelf);
        // Full throttle, full left steer and Space held give -35 degrees of steer and 600 torque
        // on the front wheel and 900 motor torque on the rear wheel. Only the rear wheel brakes,
        // at 4480.
        Host.SetAxis("Vertical", 1);
        Host.SetAxis("Horizontal", -1);
        Host.Press(KeyCode.Space);
        Host.Run(0.1f);
        var wheels = car.GetComponentsInChildren<WheelCollider>();
        Assert.Equal(-35f, wheels[0].steerAngle, 3);
        Assert.Equal(600f, wheels[0].motorTorque, 3);
        Assert.Equal(900f, wheels[1].motorTorque, 3);
        Assert.Equal(0f, wheels[0].brakeTorque);
        Assert.Equal(4480f, wheels[1].brakeTorque);
        Assert.True(ms.lights.activeSelf);
        // Entering also turns on the chase camera, unlocks ACH_ZHIGULI and disables the watcher.
        // Afterwards F switches the headlights off.
        Assert.True(Go("SYMETIA_ChaseCam").activeSelf);
        Assert.True(Cp67Achievements.IsUnlocked("ACH_ZHIGULI"));
        Assert.False(watcher.enabled);
        Key(KeyCode.F);
        Assert.False(ms.lights.activeSelf);

        // Worked case: 10 m/s forward reads as 36 on speed_active, which is 10 times 3.6, and
        // counts as a hit.
        rb.velocity = car.transform.forward * 10;
        Host.Step();
        Assert.Equal(36f, hit_detector.speed_active, 1);
        Assert.True(hit_detector.hit);
        // Releasing the throttle while moving puts 192 brake torque on the front wheel. The rear
        // wheel keeps 4480 because Space is still pressed.
        Host.SetAxis("Vertical", 0);
        Host.Run(0.05f);
        Assert.Equal(192f, wheels[0].brakeTorque, 3);
        Assert.Equal(4480f, wheels[1].brakeTorque, 3);
        Host.SetAxis("Vertical", 1);

        // Car1 is moved away so the test can see L put it back at (20,0,20). L also teleports this
        // car to CarHome with zero velocity and hides the hint.
        Go("Car1").transform.position = new Vector3(99, 0, 99);
        Key(KeyCode.L);
        Assert.Equal(ms.teleport.transform.position, car.transform.position);
        Assert.Equal(Vector3.zero, rb.velocity);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(20, 0, 20), Go("Car1").transform.position);
        Assert.False(hint.text.activeSelf);

        // E while inside exits. The player reappears exactly at the first door position and has
        // moved more than 0.2 away from it within 0.1 s.
        Key(KeyCode.E);
        Assert.True(player.activeSelf);
        var door = ms.doorPosition[0].transform.position;
        Assert.Equal(door, player.transform.position);
        Host.Run(0.1f);
        Assert.True(Vector3.Distance(door, player.transform.position) > 0.2f);
        // With no driver, the rear wheel gets no motor torque and 1280 brake torque, and the chase
        // camera is off.
        Host.SetAxis("Vertical", 0);
        Assert.Equal(0f, wheels[1].motorTorque);
        Assert.Equal(1280f, wheels[1].brakeTorque, 3);
        Assert.False(Go("SYMETIA_ChaseCam").activeSelf);
        // Placing the car inside a teleport_home gate also sends it to CarHome.
        Zone("HomeGate", "teleport_home", new Vector3(60, 0.5f, 0), 4, false);
        car.transform.position = new Vector3(60, 0.5f, 0);
        Host.Run(0.1f);
        Assert.Equal(ms.teleport.transform.position, car.transform.position);
    }

    [Fact]
    public void HornHoldsOnGAndCountsToItsAchievementAndFTogglesTheFlashlight()
    {
        var player = Scenes.Player(Vector3.zero);
        var horn = player.AddComponent<player_horn>();
        horn.horn = new GameObject("Horn");
        horn.horn.SetActive(false);
        var flashlight = player.AddComponent<light_player>();
        flashlight.lights = new GameObject("Flashlight");
        flashlight.lights.SetActive(false);
        // Holding G shows the horn object and counts one horn stat. Releasing G hides the horn.
        Host.Press(KeyCode.G);
        Host.Run(0.1f);
        Assert.True(horn.horn.activeSelf);
        Assert.Equal(1, Cp67Achievements.GetStat("horn"));
        Assert.False(Cp67Achievements.IsUnlocked("ACH_HORN_67"));
        Host.Release(KeyCode.G);
        Host.Step();
        Assert.False(horn.horn.activeSelf);
        // The stat is read from SYMETIA_STAT_horn. From 66, one more press reaches 67 and unlocks
        // ACH_HORN_67.
        PlayerPrefs.SetInt("SYMETIA_STAT_horn", 66);
        Key(KeyCode.G);
        Assert.True(Cp67Achievements.IsUnlocked("ACH_HORN_67"));

        // F toggles the flashlight on, and a second press turns it off.
        Key(KeyCode.F);
        Assert.True(flashlight.lights.activeSelf);
        Key(KeyCode.F);
        Assert.False(flashlight.lights.activeSelf);
    }

    [Fact]
    public void TriggerZonesSwitchStreetLightAimMarkerAndEnemyTrigger()
    {
        var player = Scenes.Player(new Vector3(50, 0, -50));
        var camera = player.transform.Find("Camera").gameObject;
        // The Camera child gets a kinematic sphere trigger so the body-less lamp and aim zones can
        // detect it.
        camera.AddComponent<SphereCollider>().isTrigger = true;
        camera.AddComponent<Rigidbody>().isKinematic = true;
        var lamp = Zone("LampZone", "Untagged", Vector3.zero, 10, false).AddComponent<light_active>();
        lamp.light_obj = new GameObject("Lamp");
        var aim = Zone("AimZone", "Untagged", new Vector3(50, 1.6f, 0), 4, false).AddComponent<obj_activ_trigger>();
        aim.pricel = new GameObject("Pricel");
        var enemy = Zone("Enemy", "Untagged", new Vector3(100, 0, 0), 1).AddComponent<enemy_deactiv>();
        enemy.trigger = new GameObject("EnemyTrigger");
        var safe = Zone("SafeZone", "safe_zone", new Vector3(100, 0, 50), 10, false);
        var cameraLight = Zone("CameraLight", "camera_light", new Vector3(0, 0, -50), 1);
        var cameraOn = Zone("CameraOn", "camera_on", new Vector3(0, 0, -50), 1);
        // At first nothing overlaps: the lamp and aim marker are off and the enemy trigger is on.
        Host.Run(0.1f);
        Assert.False(lamp.light_obj.activeSelf);
        Assert.False(aim.pricel.activeSelf);
        Assert.True(enemy.trigger.activeSelf);

        // Moving both camera zones onto the lamp, the player into the aim zone and safe_zone onto
        // the enemy flips all three states.
        cameraLight.transform.position = Vector3.zero;
        cameraOn.transform.position = Vector3.zero;
        player.transform.position = new Vector3(50, 0, 0);
        safe.transform.position = new Vector3(100, 0, 0);
        Host.Run(0.1f);
        Assert.True(lamp.light_obj.activeSelf);
        Assert.True(aim.pricel.activeSelf);
        Assert.False(enemy.trigger.activeSelf);

        // camera_light stays at the lamp while camera_on leaves, and the lamp turns off, so the
        // lamp needs camera_on present.
        cameraOn.transform.position = new Vector3(0, 0, -50);
        player.transform.position = new Vector3(50, 0, -50);
        safe.transform.position = new Vector3(100, 0, 50);
        Host.Run(0.1f);
        Assert.False(lamp.light_obj.activeSelf);
        Assert.False(aim.pricel.activeSelf);
        Assert.True(enemy.trigger.activeSelf);
    }

    [Fact]
    public void RadioStepsStationsWrapsFromOffAdvancesSavesHeardMaskAndAnnounces()
    {
        // A Cp67Hud is added so the radio's announcements show up in Host.GuiLabels.
        new GameObject("HUD").AddComponent<Cp67Hud>();
        var r = new GameObject("Radio").AddComponent<radio>();
        r.mySource = r.gameObject.AddComponent<AudioSource>();
        Host.Step();
        Assert.Equal(new[] { "Night_Drive", "Street_Beat", "Zhiguli_Blues" }, System.Array.ConvertAll(r.myAudio, c => c.name));
        Assert.True(r.mySource.isPlaying);
        // The announcement shows the current clip name with underscores replaced by spaces.
        Assert.Contains("Radio City 67 FM: " + r.myAudio[r.toPlay].name.Replace('_', ' '), Host.GuiLabels);
        Assert.False(Cp67Achievements.IsUnlocked("ACH_RADIO"));

        // The loop counts from whatever index the radio started on and presses R until toPlay
        // reaches 3, one past the last station. That index means the radio is off.
        for (int i = r.toPlay; i < 3; i++) Key(KeyCode.R);
        Host.Run(0.5f);
        Assert.Equal(3, r.toPlay);
        Assert.False(r.mySource.isPlaying);
        Assert.Contains("Radio off", Host.GuiLabels);

        // From off, R wraps to station 0, and one more R reaches station 1. Every station has now
        // played, so the saved mask is 7, one bit per station, and ACH_RADIO unlocks.
        Key(KeyCode.R);
        Assert.Equal(0, r.toPlay);
        Assert.Equal("Night_Drive", r.mySource.clip.name);
        Assert.Contains("Radio City 67 FM: Night Drive", Host.GuiLabels);
        Key(KeyCode.R);
        Assert.Equal(7, PlayerPrefs.GetInt("SYMETIA_RADIO_MASK"));
        Assert.True(Cp67Achievements.IsUnlocked("ACH_RADIO"));

        // After 4.2 more seconds the source is expected to be playing.
        Host.Run(4.2f);
        Assert.True(r.mySource.isPlaying);
    }

    [Fact]
    public void FlycamTurnsByMouseAndMovesByAxesShiftAndQ()
    {
        var cam = new GameObject("Flycam").AddComponent<ExtendedFlycam>().transform;
        Host.SetAxis("Mouse X", 1);
        // Worked case: Mouse X of 1 for 0.5 s turns the camera 45 degrees, which is 90 degrees per
        // second per unit of axis.
        Host.Step(0.5f);
        Assert.Equal(45f, cam.eulerAngles.y, 3);
        Host.SetAxis("Mouse X", 0);
        // Vertical 1 moves along the turned forward, (1,0,1) normalized, by 5 in 0.5 s. With
        // LeftShift the next 0.5 s adds 15, reaching 20.
        Host.SetAxis("Vertical", 1);
        Host.Step(0.5f);
        Assert.True((cam.position - new Vector3(1, 0, 1).normalized * 5).magnitude < 1e-3f);
        Host.Press(KeyCode.LeftShift);
        Host.Step(0.5f);
        Assert.True((cam.position - new Vector3(1, 0, 1).normalized * 20).magnitude < 1e-3f);
        Host.Release(KeyCode.LeftShift);
        Host.SetAxis("Vertical", 0);
        // Holding Q for 0.5 s raises the camera to y 2.
        Host.Press(KeyCode.Q);
        Host.Step(0.5f);
        Assert.Equal(2f, cam.position.y, 3);
        Host.Release(KeyCode.Q);
        // A Mouse Y of 10 held for 1 s ends with forward pointing straight up.
        Host.SetAxis("Mouse Y", 10);
        Host.Step(1f);
        Assert.True((cam.forward - Vector3.up).magnitude < 1e-3f);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForASelection()
    {
        var canvas = Scenes.Canvas().transform;
        var sample = canvas.gameObject.AddComponent<DropdownSample>();
        var drops = new TMP_Dropdown[2];
        for (int i = 0; i < 2; i++)
        {
            drops[i] = Scenes.Panel("Dropdown" + i, canvas).AddComponent<TMP_Dropdown>();
            drops[i].AddOptions(new List<string> { "A", "B", "C" });
        }
        // A value of -1 leaves the placeholder dropdown without a choice, which the sample reports
        // as an error.
        drops[1].value = -1;
        var fields = new object[] { Scenes.Text("Result", canvas, ""), drops[0], drops[1] };
        var names = new[] { "text", "dropdownWithoutPlaceholder", "dropdownWithPlaceholder" };
        // DropdownSample's private instance fields text, dropdownWithoutPlaceholder and
        // dropdownWithPlaceholder are set by reflection, so renaming them breaks this test.
        for (int i = 0; i < 3; i++)
            typeof(DropdownSample).GetField(names[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sample, fields[i]);
        Scenes.Button("Submit", canvas, sample.OnButtonClick);
        Host.Step();
        Click("Submit");
        Assert.Equal("Error: Please make a selection", Text("Result"));
        // With values 2 and 1 the result lists both indices, not the option texts.
        drops[0].value = 2;
        drops[1].value = 1;
        Click("Submit");
        Assert.Equal("Selected values:\n2 - 1", Text("Result"));
    }

    [Fact]
    public void IndicatorProjectsTargetsAndClampsArrowsToTheEdgesAlsoFromBehind()
    {
        var cam = new GameObject("MainCamera").AddComponent<Camera>();
        // centre is the screen centre, and bounds is 90% of its half-extents, the box that arrows
        // are clamped to.
        var centre = new Vector3(Screen.width, Screen.height, 0) / 2f;
        var bounds = centre * 0.9f;
        // A target straight ahead projects to the centre and counts as visible.
        var ahead = OffScreenIndicatorCore.GetScreenPosition(cam, new Vector3(0, 0, 10));
        Assert.Equal(centre, new Vector3(ahead.x, ahead.y, 0));
        Assert.True(OffScreenIndicatorCore.IsTargetVisible(ahead));

        float angle = 1;
        // Arrow asserts that the target is off screen, then clamps its screen position and writes
        // the angle back through ref.
        Vector3 Arrow(Vector3 target)
        {
            var p = OffScreenIndicatorCore.GetScreenPosition(cam, target);
            Assert.False(OffScreenIndicatorCore.IsTargetVisible(p));
            OffScreenIndicatorCore.GetArrowIndicatorPositionAndAngle(ref p, ref angle, centre, bounds);
            return p;
        }
        // Far to the right at the camera's depth, the target lands on the right edge at centre
        // height with angle 0.
        Assert.Equal(centre + new Vector3(bounds.x, 0, 0), Arrow(new Vector3(100, 0, 10)));
        Assert.Equal(0f, angle);
        // Up and slightly right, the target lands on the top edge between the centre and the right
        // edge.
        var top = Arrow(new Vector3(10, 100, 10));
        Assert.Equal(centre.y + bounds.y, top.y, 2);
        Assert.InRange(top.x, centre.x, centre.x + bounds.x);
        // A target behind the camera and to the right still lands on the right edge with angle 0.
        Assert.Equal(centre + new Vector3(bounds.x, 0, 0), Arrow(new Vector3(5, 0, -10)));
        Assert.Equal(0f, angle);
    }
}
