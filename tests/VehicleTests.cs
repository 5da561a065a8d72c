using System.Linq;
using SYMETIA;
using UnityEngine;
using Xunit;

public class VehicleTests : GameTest
{
    static GameObject BootGame()
    {
        Host.Boot("NewController");
        Host.Step();
        return GameObject.FindWithTag("Player");
    }

    static bool Shown(string text) => Host.GuiLabels.Any(l => l.Contains(text));

    static bool Unlocked(string id) => Cp67Achievements.IsUnlocked(id);

    static Cp67CarController Car(Vector3 at)
    {
        var car = new GameObject("Car");
        car.transform.position = at;
        car.AddComponent<Rigidbody>().useGravity = false;
        foreach (var p in new[] { new Vector3(-0.8f, 0.3f, 1.3f), new Vector3(0.8f, 0.3f, 1.3f), new Vector3(-0.8f, 0.3f, -1.3f), new Vector3(0.8f, 0.3f, -1.3f) })
        {
            var w = new GameObject("WheelCol");
            w.transform.SetParent(car.transform, false);
            w.transform.localPosition = p;
            w.AddComponent<WheelCollider>().radius = 0.3f;
            var mesh = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            mesh.name = "wheel";
            Object.Destroy(mesh.GetComponent<Collider>());
            mesh.transform.SetParent(car.transform, false);
            mesh.transform.localPosition = p;
        }
        new GameObject("Headlight", typeof(Light)).transform.SetParent(car.transform, false);
        return car.AddComponent<Cp67CarController>();
    }

    [Fact]
    public void CarEntersDrivesHonksAndExits()
    {
        var player = BootGame();
        var car = Car(new Vector3(3f, 0f, 0f));
        var rb = car.GetComponent<Rigidbody>();
        var wheels = car.GetComponentsInChildren<WheelCollider>();
        Host.Step();
        Assert.True(Shown("E — enter the cyber-zhiguli"));
        Key(KeyCode.E);
        Assert.True(car.IsDriving);
        Assert.False(player.activeSelf);
        Assert.True(Go("CarCamera").activeSelf);
        Assert.True(Unlocked("ACH_ZHIGULI"));
        Assert.True(Shown("Cyber-zhiguli: W/S"));

        Host.SetAxis("Vertical", 1f);
        Host.SetAxis("Horizontal", 1f);
        Host.Run(0.1f);
        Assert.All(wheels, w => Assert.Equal(1400f, w.motorTorque));
        Assert.Equal(new[] { 28f, 28f, 0f, 0f }, wheels.Select(w => w.steerAngle));
        Host.Press(KeyCode.Space);
        Host.Run(0.1f);
        Assert.Equal(new[] { 0f, 0f, 4000f, 4000f }, wheels.Select(w => w.brakeTorque));
        Host.Release(KeyCode.Space);
        rb.velocity = car.transform.forward * 10f;
        Host.SetAxis("Vertical", -1f);
        Host.Step();
        Assert.All(wheels, w => Assert.Equal(3200f, w.brakeTorque));
        Host.SetAxis("Vertical", 0f);
        Host.SetAxis("Horizontal", 0f);

        for (int i = 0; i < 66; i++) Key(KeyCode.G);
        Assert.False(Unlocked("ACH_HORN_67"));
        Key(KeyCode.G);
        Assert.True(Unlocked("ACH_HORN_67"));
        var light = car.GetComponentInChildren<Light>();
        Key(KeyCode.F);
        Assert.False(light.enabled);

        car.transform.position = new Vector3(40f, 5f, 40f);
        Key(KeyCode.L);
        Assert.Equal(new Vector3(3f, 0.6f, 0f), car.transform.position);
        Assert.Equal(Vector3.zero, rb.velocity);

        Key(KeyCode.E);
        Assert.False(car.IsDriving);
        Assert.True(player.activeSelf);
        Assert.False(Go("CarCamera").activeSelf);
        Assert.Equal(new Vector3(0.6f, 1.1f, 0f), player.transform.position);
    }

    [Fact]
    public void FlyingVanEntersFliesToTheLimitAndLandsThePlayer()
    {
        var player = BootGame();
        var van = Object.FindObjectOfType<Cp67FlyingVehicle>();
        var rb = van.GetComponent<Rigidbody>();
        var start = van.transform.position;
        player.transform.position = start + new Vector3(0f, -0.8f, 3f);
        Host.Step();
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

        van.maxAltitude = 60f;
        Host.Press(KeyCode.Space);
        Host.Run(20f, 0.05f);
        Assert.InRange(van.transform.position.y, start.y + 60f, start.y + 63f);
        Assert.False(Unlocked("ACH_BUKHANKA_67M"));
        van.maxAltitude = 120f;
        Host.Run(2f, 0.05f);
        Assert.True(Unlocked("ACH_BUKHANKA_67M"));
        Host.Release(KeyCode.Space);

        Key(KeyCode.E);
        Assert.True(player.activeSelf);
        Assert.True(rb.isKinematic);
        Assert.Equal(1.1f, player.transform.position.y, 3);
        Assert.Equal(2.2f, Vector3.Distance(Vector3.ProjectOnPlane(player.transform.position - van.transform.position, Vector3.up), Vector3.zero), 1);
    }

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
    static GameObject TrafficScene(int cars, int peds)
    {
        Random.InitState(67);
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

    static Cp67TrafficCar[] Cars() => Object.FindObjectsOfType<Cp67TrafficCar>(true).OrderBy(c => c.name).ToArray();

    [Fact]
    public void TrafficCarsAndPedestriansMoveAlongTheirPaths()
    {
        TrafficScene(2, 1);
        var cars = Cars();
        var ped = Object.FindObjectOfType<Cp67TrafficPed>();
        Assert.Equal(2, cars.Length);
        Assert.All(cars, c => Assert.Equal(4, c.transform.Cast<Transform>().Count(t => t.name == "wheel")));
        Assert.NotNull(ped.transform.GetChild(0).GetComponent<MeshRenderer>());
        cars[0].AssignPath(_roadA, 0.1f);
        ped.AssignPath(_walk, 0f);
        Assert.Equal(new Vector3(8f, 0f, -80f), cars[0].transform.position);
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
        cars[0].AssignPath(_roadA, 0.1f);
        cars[1].AssignPath(_roadA, 0.09f);
        var zone = new GameObject("Zone", typeof(BoxCollider));
        zone.tag = "Speed_5";
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.transform.position = new Vector3(-1f, 0f, -80f);
        player.transform.position = new Vector3(20f, 0f, -80f);
        Host.Run(2f);
        Assert.InRange(cars[0].transform.position.x, 13f, 15.2f);
        Assert.InRange(cars[1].transform.position.x, 5f, 7.5f);
        Host.Run(6f);
        Assert.InRange(cars[0].transform.position.x, 14f, 15f);
        float waiting = cars[1].transform.position.x;
        Assert.True(waiting < 10f);
        Host.Run(1f);
        Assert.Equal(waiting, cars[1].transform.position.x);
        Host.Run(4f);
        Assert.True(cars[1].transform.position.x > 13f);

        player.transform.position = Vector3.zero;
        cars[1].AssignPath(_roadB, 0f);
        zone.tag = "car_stop";
        zone.transform.position = new Vector3(40f, 0f, -80f);
        Host.Run(5f);
        Assert.InRange(cars[0].transform.position.x, 32f, 35f);
    }
}
