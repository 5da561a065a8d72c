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
        var d = Zone("Sector", "Untagged", Vector3.zero, 400, false).AddComponent<deactivator_npc>();
        d.no_activator = true;
        d.mySector = new GameObject("Houses");
        if (seen) Zone("CameraOn", "camera_on", Vector3.zero, 40);
        return d;
    }

    // A path car as the scene holds it: follower, spawn_cars, body "Vehicle2", look-ahead, hit trigger.
    static PathFollower Car(string name, deactivator_npc sector, float x, bool npc)
    {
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
        spawn.dead_anim = new RuntimeAnimatorController { name = "Dead" };
        car.AddComponent<Rigidbody>().isKinematic = true;
        car.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
        car.AddComponent<AudioSource>().enabled = false;
        var body = new GameObject("Vehicle2");
        body.transform.SetParent(car.transform, false);
        body.AddComponent<Animator>();
        Child(car, "Obzor", new Vector3(0, 0, 4), new Vector3(2, 2, 4)).AddComponent<car_obzor>().dead = car;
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
        Host.Run(0.5f);
        Assert.True(Shown(car));
        Assert.True(car.GetComponent<BoxCollider>().enabled);
        Assert.False(sector.deactivation);
        Assert.Equal(0f, car.transform.position.z);

        Host.Run(1.5f);
        float z = car.transform.position.z;
        Assert.InRange(z, 4f, 7f);
        Assert.True(Horn(car));
        Host.Run(0.5f);
        Assert.Equal(z, car.transform.position.z);

        player.transform.position = new Vector3(50, 0, 0);
        Host.Run(1f);
        Assert.False(Horn(car));
        Assert.True(car.transform.position.z > z + 5);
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
        Zone("NpcStop", "car_trigger", new Vector3(0, 0, 12), 1, false);
        Zone("CarStop", "car_trigger", new Vector3(10, 0, 12), 1, false);
        Host.Run(3f);
        Assert.InRange(npc.transform.position.z, 4f, 7f);
        Assert.True(car.transform.position.z > 15);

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
        hit_detector.speed_active = 15;
        Host.Run(0.2f);
        var hitter = Zone("PlayerCar", "car_trigger_player", Vector3.zero, 1);
        var hitter2 = Zone("PlayerCar2", "car_trigger_player", new Vector3(10, 0, 0), 1);
        Host.Run(0.1f);
        Assert.False(hit_detector.hit);
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(npc.GetComponent<Rigidbody>().isKinematic);
        Assert.False(npc.enabled);
        Assert.True(npc.GetComponent<spawn_cars>().dead);
        Assert.Equal("Dead", npc.GetComponentInChildren<Animator>().runtimeAnimatorController.name);
        Assert.False(npc.transform.Find("Obzor").GetComponent<BoxCollider>().enabled);

        hit_detector.speed_active = 25;
        hitter.transform.position = new Vector3(0, 0, -50);
        Host.Run(0.1f);
        hitter.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.True(hit_detector.hit);
        Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(car.enabled);
        Assert.False(car.GetComponent<spawn_cars>().dead);
    }

    [Fact]
    public void SectorHidesInDeactivatorZoneUnlessSeenAndWakesOnItsCycle()
    {
        var sector = Sector(false);
        var far = Zone("Far", "deactivator", Vector3.zero, 10);
        Host.Run(0.2f);
        Assert.False(sector.mySector.activeSelf);
        Assert.True(sector.deactivation);

        var cam = Zone("CameraOn", "camera_on", Vector3.zero, 10);
        Host.Run(0.2f);
        Assert.True(sector.mySector.activeSelf);
        Assert.False(sector.deactivation);
        cam.transform.position = new Vector3(0, 0, 500);
        Host.Run(0.2f);
        Assert.False(sector.mySector.activeSelf);

        far.transform.position = new Vector3(0, 0, 500);
        sector.no_activator = false;
        Host.Run(10.2f);
        Assert.True(sector.mySector.activeSelf);
    }

    [Fact]
    public void CrossingBlockerSwitchesOnItsPeriodAndTrafficOptionTurnsTrafficOff()
    {
        var car = Car("Car", Sector(), 0, false);
        var blocker = Zone("Crossing", "car_stop", new Vector3(10, 0, 12), 1, false).AddComponent<perekrestok_stop>();
        blocker.period = 1.5f;
        blocker.pos = new Vector3(0, 0, 12);
        var traffic = new GameObject("Traffic").AddComponent<traffic_option>();
        Host.Run(2f);
        Assert.Equal(blocker.pos, blocker.transform.position);
        Assert.True(traffic.gameObject.activeSelf);
        Host.Run(0.9f);
        Assert.InRange(car.transform.position.z, 4f, 7f);
        Host.Run(1f);
        Assert.Equal(new Vector3(10, 0, 12), blocker.transform.position);
        Assert.True(car.transform.position.z > 8);

        traffic_option.traffic = 0;
        Host.Step();
        Assert.False(traffic.gameObject.activeSelf);
    }
}
