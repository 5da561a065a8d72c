/*
 * Integration tests that boot the game or build small scenes through Host and Scenes, advance
 * simulated time with Step and Run, and then check transforms, rigidbodies, lights, HUD labels and
 * achievement flags. Each test starts from BootGame, TrafficScene or StreetScene, and each of
 * these returns the player object; Path and Lada build the roads and cars the tests then hand to
 * vehicles. Axis values set with SetAxis stay in force until they are set again, so each test
 * zeroes them before its next phase.
 */
using System.Linq;
using SYMETIA;
using UnityEngine;
using Xunit;

public class VehicleTests : GameTest
{
    static GameObject BootGame()
    {
        // Boots the game with "NewController" and returns the object tagged Player; the vehicle
        // and street tests start here.
        Host.Boot("NewController");
        return GameObject.FindWithTag("Player");
    }

    static bool Unlocked(string id) => Cp67Achievements.IsUnlocked(id);

    // The car as the game spawns it (Cp67Bootstrap), or as it would spawn it at another spot.
    static Cp67CarController Lada(Vector3? at = null)
    {
        // With no position, returns the controller already on the scene's SYMETIA_Lada67.
        // Otherwise it instantiates the LadaPlayerCar prefab at that spot with identity rotation
        // and adds a new controller, so the result is a second car that nobody is driving.
        if (at == null) return Go("SYMETIA_Lada67").GetComponent<Cp67CarController>();
        var car = Object.Instantiate(Resources.Load<GameObject>("SYMETIA/Prefabs/LadaPlayerCar"), at.Value, Quaternion.identity);
        return car.AddComponent<Cp67CarController>();
    }

    [Fact]
    public void CarEntersDrivesHonksAndExits()
    {
        var player = BootGame();
        Host.Run(10f);
        var car = Lada();
        var rb = car.GetComponent<Rigidbody>();
        var wheels = car.GetComponentsInChildren<WheelCollider>();
        var spawn = car.transform.position;
        // The car must still sit at its spawn point, motionless, before anything moves it; later
        // asserts measure from this spawn.
        Assert.Equal(new Vector3(10f, 0f, -22f), spawn);
        Assert.Equal(Vector3.zero, rb.velocity);
        // Stands the player 3 m along x from the car so that one Step brings up the enter prompt.
        player.transform.position = spawn + new Vector3(3f, 0f, 0f);
        Host.Step();
        Assert.True(Shown("E — enter the cyber-zhiguli"));
        Key(KeyCode.E);
        Assert.True(car.IsDriving);
        Assert.False(player.activeSelf);
        Assert.True(car.transform.Find("CarCamera").gameObject.activeSelf);
        Assert.True(Unlocked("ACH_ZHIGULI"));
        Assert.True(Shown("Cyber-zhiguli: W/S"));

        Host.SetAxis("Vertical", 1f);
        Host.SetAxis("Horizontal", 1f);
        Host.Step(0.02f);
        // With full throttle and full steer, all four wheels get 1400 motor torque, but only the
        // first two in child order steer, by 28 degrees.
        Assert.All(wheels, w => Assert.Equal(1400f, w.motorTorque));
        Assert.Equal(new[] { 28f, 28f, 0f, 0f }, wheels.Select(w => w.steerAngle));
        Host.SetAxis("Horizontal", 0f);
        Host.Run(3f);
        // The car drives toward -z, so progress is measured along Vector3.back; the 180 degree yaw
        // checked next agrees with that.
        float ahead = Vector3.Dot(car.transform.position - spawn, Vector3.back);
        Assert.InRange(ahead, 30f, 120f);
        Assert.Equal(180f, car.transform.eulerAngles.y, 0);
        Assert.True(Shown("City 67  140 km/h"));
        Host.SetAxis("Horizontal", 1f);
        Host.Run(0.2f);
        Assert.InRange(car.transform.eulerAngles.y, 200f, 300f);
        // Holding Space brakes only the last two wheels, at 4000. A negative Vertical axis while
        // moving then brakes all four, at 3200.
        Host.Press(KeyCode.Space);
        Host.Run(0.1f);
        Assert.Equal(new[] { 0f, 0f, 4000f, 4000f }, wheels.Select(w => w.brakeTorque));
        Host.Release(KeyCode.Space);
        Host.SetAxis("Vertical", -1f);
        Host.Step(0.02f);
        Assert.All(wheels, w => Assert.Equal(3200f, w.brakeTorque));
        Host.SetAxis("Vertical", 0f);
        Host.SetAxis("Horizontal", 0f);

        // The horn achievement needs exactly 67 presses of G: after 66 it is still locked and the
        // 67th unlocks it.
        for (int i = 0; i < 66; i++) Key(KeyCode.G);
        Assert.False(Unlocked("ACH_HORN_67"));
        Key(KeyCode.G);
        Assert.True(Unlocked("ACH_HORN_67"));
        var lights = car.GetComponentsInChildren<Light>();
        Assert.Equal(2, lights.Length);
        Key(KeyCode.F);
        Assert.All(lights, l => Assert.False(l.enabled));

        // L puts the car back at spawn, raised 0.6 m, with zero velocity.
        Key(KeyCode.L);
        Assert.Equal(spawn + Vector3.up * 0.6f, car.transform.position);
        Assert.Equal(Vector3.zero, rb.velocity);
        Host.SetAxis("Vertical", 1f);
        Host.Run(0.5f);
        Host.SetAxis("Vertical", 0f);
        // Leaving the car puts the player at y 1.1, about 2.4 m from the car horizontally; one
        // second later the car must be at rest on y 0.
        Key(KeyCode.E);
        Assert.False(car.IsDriving);
        Assert.True(player.activeSelf);
        Assert.False(car.transform.Find("CarCamera").gameObject.activeSelf);
        Assert.Equal(1.1f, player.transform.position.y, 3);
        Assert.Equal(2.4f, Vector3.Distance(Vector3.ProjectOnPlane(player.transform.position - car.transform.position, Vector3.up), Vector3.zero), 0);
        Host.Run(1f);
        Assert.Equal(Vector3.zero, rb.velocity);
        Assert.Equal(0f, car.transform.position.y, 3);
    }

    [Fact]
    public void FlyingVanEntersFliesToTheLimitAndLandsThePlayer()
    {
        var player = BootGame();
        var van = Object.FindObjectOfType<Cp67FlyingVehicle>();
        var rb = van.GetComponent<Rigidbody>();
        var start = van.transform.position;
        // Places the player 3 m along z from the van and 0.8 m below it, close enough for the
        // enter prompt.
        player.transform.position = start + new Vector3(0f, -0.8f, 3f);
        Host.Run(0.1f);
        Assert.True(Shown("E — enter the cyber-bukhanka"));
        Key(KeyCode.E);
        Assert.False(player.activeSelf);
        Assert.False(rb.isKinematic);
        Assert.True(Go("BukhankaCamera").activeSelf);
        Assert.True(Unlocked("ACH_BUKHANKA"));

        Host.SetAxis("Vertical", 1f);
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Assert.True(van.transform.position.z > start.z + 1f);
        Assert.InRange(van.transform.eulerAngles.y, 10f, 180f);
        Host.SetAxis("Vertical", 0f);
        Host.SetAxis("Horizontal", 0f);
        // the stand-in's boxes are axis-aligned: head straight so the exit ray misses the van
        van.transform.rotation = Quaternion.identity;
        rb.angularVelocity = Vector3.zero;

        // With the ceiling at 60, twenty seconds of climbing hold the van 60 to 63 m above its
        // start and the 67 m achievement stays locked. Raising the ceiling to 120 and climbing two
        // more seconds unlocks it.
        van.maxAltitude = 60f;
        Host.Press(KeyCode.Space);
        Host.Run(20f, 0.05f);
        Assert.InRange(van.transform.position.y, start.y + 60f, start.y + 63f);
        Assert.False(Unlocked("ACH_BUKHANKA_67M"));
        van.maxAltitude = 120f;
        Host.Run(2f, 0.05f);
        Assert.True(Unlocked("ACH_BUKHANKA_67M"));
        Host.Release(KeyCode.Space);

        // Leaving the van makes its body kinematic again and lands the player at y 1.1, about 2.2
        // m away horizontally.
        Key(KeyCode.E);
        Assert.True(player.activeSelf);
        Assert.True(rb.isKinematic);
        Assert.Equal(1.1f, player.transform.position.y, 3);
        Assert.Equal(2.2f, Vector3.Distance(Vector3.ProjectOnPlane(player.transform.position - van.transform.position, Vector3.up), Vector3.zero), 1);
    }

    /// <summary>
    /// Turns flat x,z pairs into points at y 0 on a closed VertexPath; a trailing odd value is
    /// dropped by the integer division. For example, (-80, -80, 80, -80) gives the points (-80, 0,
    /// -80) and (80, 0, -80).
    /// </summary>
    static Cp67TrafficSetup.PathEntry Path(bool npc, params float[] xz)
    {
        var points = new Vector3[xz.Length / 2];
        for (int i = 0; i < points.Length; i++) points[i] = new Vector3(xz[2 * i], 0f, xz[2 * i + 1]);
        var creator = new GameObject(npc ? "Walk" : "Road").AddComponent<PathCreation.PathCreator>();
        creator.path = new PathCreation.VertexPath(points, true);
        return new Cp67TrafficSetup.PathEntry { path = creator, npc = npc };
    }

    // Road A: a square ring around the player with a spur out to z 200; road B: a wider ring.
    static Cp67TrafficSetup.PathEntry _roadA, _roadB, _walk;
    /// <summary>
    /// Road A measures 160+160+120+20+120+140+160 = 880 m including its closing side, which is why
    /// the tests place cars by fractions of 880. The single Step lets the setup spawn its cars and
    /// pedestrians, and each call overwrites the static path fields.
    /// </summary>
    static GameObject TrafficScene(int cars, int peds)
    {
        Scenes.Ground();
        var player = Scenes.Player(Vector3.zero);
        new GameObject("SYMETIA_Systems").AddComponent<Cp67Hud>();
        var setup = new GameObject("Traffic").AddComponent<Cp67TrafficSetup>();
        setup.targetCars = cars;
        setup.targetPeds = peds;
        setup.paths.Add(_roadA = Path(false, -80, -80, 80, -80, 80, 80, 80, 200, 60, 200, 60, 80, -80, 80));
        setup.paths.Add(_roadB = Path(false, -95, -95, 95, -95, 95, 95, -95, 95));
        setup.paths.Add(_walk = Path(true, -10, 5, 10, 5, 10, 7, -10, 7));
        Host.Step();
        return player;
    }

    /// <summary>
    /// Includes inactive cars and sorts them by name, so cars[0] and cars[1] mean the same objects
    /// from run to run.
    /// </summary>
    static Cp67TrafficCar[] Cars() => Object.FindObjectsOfType<Cp67TrafficCar>(true).OrderBy(c => c.name).ToArray();

    [Fact]
    public void TrafficCarsAndPedestriansMoveAlongTheirPaths()
    {
        TrafficScene(2, 1);
        var cars = Cars();
        var ped = Object.FindObjectOfType<Cp67TrafficPed>();
        Assert.Equal(2, cars.Length);
        Assert.All(cars, c => Assert.Equal(4, c.transform.Cast<Transform>().Count(t => t.name == "wheel")));
        Assert.NotNull(ped.transform.GetChild(0).GetComponent<Animator>());
        // Fraction 0.1 of 880 m is 88 m from (-80, -80) along x, which gives the (8, 0, -80)
        // asserted next.
        cars[0].AssignPath(_roadA, 0.1f);
        ped.AssignPath(_walk, 0f);
        Assert.Equal(new Vector3(8f, 0f, -80f), cars[0].transform.position);
        // In one second the car advances about 7 m, to x 14..16 on z -80, and the pedestrian from
        // (-10, 5) covers 1 to 2 m.
        Host.Run(1f);
        Assert.Equal(-80f, cars[0].transform.position.z, 3);
        Assert.InRange(cars[0].transform.position.x, 14f, 16f);
        Assert.Equal(5f, ped.transform.position.z, 3);
        Assert.InRange(ped.transform.position.x, -9f, -8f);
    }

    [Fact]
    public void TrafficStopsForPlayerZonesAndCarsAndKeepsSpeedZones()
    {
        var player = TrafficScene(2, 0);
        var cars = Cars();
        // At fraction 0.09 cars[1] starts 79.2 m along the road, at x -0.8, 8.8 m behind cars[0]
        // and inside the Speed_5 zone placed at x -1.
        cars[0].AssignPath(_roadA, 0.1f);
        cars[1].AssignPath(_roadA, 0.09f);
        var zone = new GameObject("Zone", typeof(BoxCollider));
        zone.tag = "Speed_5";
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.transform.position = new Vector3(-1f, 0f, -80f);
        player.transform.position = new Vector3(20f, 0f, -80f);
        Host.Run(2f);
        // cars[0] stops short of the player at x 20, while cars[1] in the speed zone only reaches
        // x 5 to 7.5.
        Assert.InRange(cars[0].transform.position.x, 13f, 15.2f);
        Assert.InRange(cars[1].transform.position.x, 5f, 7.5f);
        Host.Run(6f);
        Assert.InRange(cars[0].transform.position.x, 14f, 15f);
        // cars[1] ends up waiting below x 10 and must not move at all for the next second; four
        // seconds later it has passed x 13.
        float waiting = cars[1].transform.position.x;
        Assert.True(waiting < 10f);
        Host.Run(1f);
        Assert.Equal(waiting, cars[1].transform.position.x);
        Host.Run(4f);
        Assert.True(cars[1].transform.position.x > 13f);

        // With the player gone and cars[1] moved to road B, a car_stop zone at x 40 halts cars[0]
        // between x 32 and 35.
        player.transform.position = Vector3.zero;
        cars[1].AssignPath(_roadB, 0f);
        zone.tag = "car_stop";
        zone.transform.position = new Vector3(40f, 0f, -80f);
        Host.Run(5f);
        Assert.InRange(cars[0].transform.position.x, 32f, 35f);
    }

    [Fact]
    public void RammedCarRespawnsAndHitPedestrianFallsAsRagdollWithAQuip()
    {
        TrafficScene(1, 1);
        var car = Cars()[0];
        var ped = Object.FindObjectOfType<Cp67TrafficPed>();
        car.AssignPath(_roadA, 0.1f);
        ped.AssignPath(_walk, 0f);
        var model = ped.transform.GetChild(0);
        var anim = model.GetComponent<Animator>();
        // A second Lada spawned on the traffic car's position (8, 0, -80) at 15 m/s along x; one
        // Step makes the hit car non-kinematic and sends it forward and upward.
        var rammer = Lada(new Vector3(8f, 0f, -80f)).GetComponent<Rigidbody>();
        rammer.velocity = new Vector3(15f, 0f, 0f);
        Host.Step();
        var body = car.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        Assert.True(body.velocity.x > 1f && body.velocity.y > 0f);

        rammer.velocity = new Vector3(4f, 0f, 0f);
        rammer.transform.position = ped.transform.position;
        Host.Step();
        // Reads the private static QuipsEn array by reflection; one of its strings must appear
        // among the GUI labels after the pedestrian is hit.
        var quips = (string[])typeof(Cp67TrafficManager).GetField("QuipsEn", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.Contains(Host.GuiLabels, quips.Contains);
        // The hit pedestrian's model is detached and its animator turned off. It has eleven
        // rigidbodies, with hips thrown faster than 50 m/s up and along x, and spine and left
        // upper leg jointed to the hips.
        Assert.Null(model.parent);
        Assert.False(anim.enabled);
        Assert.Equal(11, model.GetComponentsInChildren<Rigidbody>().Length);
        var hips = model.Find("Hips").GetComponent<Rigidbody>();
        Assert.True(hips.velocity.y > 50f && hips.velocity.x > 50f);
        Assert.Equal(hips, model.Find("Hips/Spine").GetComponent<CharacterJoint>().connectedBody);
        Assert.Equal(hips, model.Find("Hips/LeftUpperLeg").GetComponent<CharacterJoint>().connectedBody);

        // With the rammer gone, ten seconds later the car is kinematic again on y 0, 40 to 145 m
        // from the origin. The pedestrian has a fresh animated model and an enabled collider, and
        // the old ragdoll is destroyed within 2.5 s more.
        rammer.gameObject.SetActive(false);
        Host.Run(10f, 0.05f);
        Assert.True(body.isKinematic);
        Assert.Equal(0f, car.transform.position.y);
        Assert.InRange(car.transform.position.magnitude, 40f, 145f);
        Assert.Equal(1, ped.transform.childCount);
        Assert.True(ped.transform.GetChild(0).GetComponent<Animator>().enabled);
        Assert.True(ped.GetComponent<CapsuleCollider>().enabled);
        Host.Run(2.5f, 0.05f);
        Assert.True(model == null);
    }

    [Fact]
    public void TrafficRecyclesOnItsPathBeyond170mAndFollowsTheSettingOnChange()
    {
        TrafficScene(2, 1);
        var cars = Cars();
        // 0.5 of 880 m is 440 m, the point (80, 200), about 215 m from the player, so cars[0] is
        // recycled to a spot on road A within 45 to 145 m. 370 m is (80, 130), about 153 m away,
        // so cars[1] stays and only drives on to z 130..140.
        cars[0].AssignPath(_roadA, 0.5f);
        cars[1].AssignPath(_roadA, 370f / 880f);
        Host.Run(0.6f);
        var road = _roadA.path.path;
        var at = cars[0].transform.position;
        Assert.InRange(at.magnitude, 45f, 145f);
        Assert.Equal(0f, Vector3.Distance(road.GetPointAtDistance(road.GetClosestDistanceAlongPath(at)), at), 2);
        Assert.Equal(80f, cars[1].transform.position.x, 3);
        Assert.InRange(cars[1].transform.position.z, 130f, 140f);

        var all = cars.Select(c => c.gameObject).Append(Object.FindObjectOfType<Cp67TrafficPed>().gameObject).ToArray();
        // Setting traffic to 0 deactivates every car and pedestrian and setting it to 1
        // reactivates them. An object switched off by hand while the setting is unchanged stays
        // off.
        traffic_option.traffic = 0;
        Host.Step();
        Assert.All(all, g => Assert.False(g.activeSelf));
        traffic_option.traffic = 1;
        Host.Step();
        Assert.All(all, g => Assert.True(g.activeSelf));
        all[0].SetActive(false);
        Host.Step();
        Assert.False(all[0].activeSelf);
    }

    static Vector3[] Named(string name) =>
        Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.position).ToArray();

    // The game scene with a barrier from (0, 0, 50) to (20, 0, 50), a road along z 30 and a walkway.
    static GameObject StreetScene()
    {
        // Zero target counts mean no traffic spawns; the two paths serve only to place lamps and
        // signs.
        var player = BootGame();
        var barrier = new GameObject("Barrier").AddComponent<perekrestok_stop>();
        barrier.transform.position = new Vector3(0f, 0f, 50f);
        barrier.pos = new Vector3(20f, 0f, 50f);
        var setup = new GameObject("Traffic").AddComponent<Cp67TrafficSetup>();
        setup.targetCars = setup.targetPeds = 0;
        setup.paths.Add(Path(false, -100, 30, 100, 30));
        setup.paths.Add(Path(true, -100, -60, 100, -60));
        Host.Run(0.1f);
        return player;
    }

    [Fact]
    public void TrafficLightsFollowTheBarrierNearThePlayer()
    {
        var player = StreetScene();
        var poles = Object.FindObjectsOfType<Transform>().Where(t => t.name == "SYMETIA_TrafficLight").ToArray();
        // Each pole stands 4.2 m off the barrier line at one end, on opposite sides. The two lamps
        // start in opposite colours and swap within five seconds, and the poles switch off when
        // the player is 250 m away.
        Assert.Equal(new[] { new Vector3(0f, 0f, 54.2f), new Vector3(20f, 0f, 45.8f) }, poles.Select(p => p.position));
        Light Lamp(int i) => poles[i].GetComponentInChildren<Light>();
        Assert.Equal(new Color(1f, 0.2f, 0.15f), Lamp(0).color);
        Assert.Equal(new Color(0.2f, 1f, 0.4f), Lamp(1).color);
        Host.Run(5f);
        Assert.Equal(new Color(0.2f, 1f, 0.4f), Lamp(0).color);
        Assert.Equal(new Color(1f, 0.2f, 0.15f), Lamp(1).color);
        player.transform.position = new Vector3(0f, 0f, 250f);
        Host.Run(0.1f);
        Assert.All(poles, p => Assert.False(p.gameObject.activeSelf));
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.All(poles, p => Assert.True(p.gameObject.activeSelf));
    }

    [Fact]
    public void StreetLampsLineTheRoadAndSignsStandAtTheStops()
    {
        StreetScene();
        var lamps = Named("SYMETIA_StreetLamp");
        // Nine lamps, each 5.5 m to one side of the road at z 30, the first two on opposite sides.
        // Each sign stands 2 m beyond a barrier end, on the side opposite that end's pole.
        Assert.Equal(9, lamps.Length);
        Assert.All(lamps, l => Assert.Contains(l.z, new[] { 24.5f, 35.5f }));
        Assert.Equal(new[] { 24.5f, 35.5f }, lamps.Take(2).Select(l => l.z));
        Assert.Equal(new[] { new Vector3(-2f, 0f, 45.8f), new Vector3(22f, 0f, 54.2f) }, Named("SYMETIA_RoadSign"));
    }
}
