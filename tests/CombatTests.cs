using System.Linq;
using PathCreation;
using SYMETIA;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    static GameObject Boot()
    {
        Host.Boot("NewController");
        Host.Step();
        return Go("Player");
    }

    // Builds a drone as the side missions do.
    static Cp67EnemyDrone Drone(Vector3 pos, bool aggressive)
    {
        var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        go.transform.position = pos;
        go.transform.localScale = new Vector3(0.9f, 0.35f, 0.9f);
        var d = go.AddComponent<Cp67EnemyDrone>();
        d.aggressive = aggressive;
        return d;
    }

    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    static void Fire()
    {
        Host.TapMouse(0);
        Host.Step();
    }

    static void MoveTo(GameObject player, Vector3 pos)
    {
        player.transform.position = pos;
        Host.Step();
    }

    static bool Shows(string text) => Host.GuiLabels.Any(l => l.Contains(text));

    [Fact]
    public void WeaponsDrawFireReloadAndHolster()
    {
        PlayerPrefs.SetInt("SYMETIA_INV_PISTOL", 1);
        PlayerPrefs.SetInt("SYMETIA_INV_EAMMO", 20);
        var player = Boot();
        var w = player.GetComponent<Cp67Weapons>();
        Key(KeyCode.Alpha1);
        Assert.Equal((12, 8), (w.ClipAmmo, w.ReserveAmmo));
        var d = Drone(new Vector3(0f, 1.6f, 6f), false);
        Host.Step();
        Fire();
        Assert.Equal(25f, d.health);
        Assert.True(d.aggressive);
        Assert.Equal(11, w.ClipAmmo);
        Assert.Contains("11 / 8", Host.GuiLabels);
        Fire();
        Assert.Equal(11, w.ClipAmmo);
        Host.Run(0.3f);
        Fire();
        Assert.Equal((10, 0f), (w.ClipAmmo, d.health));
    }

    [Fact]
    public void WeaponRulesOwnershipRateReloadHolsterAndFreeCursor()
    {
        PlayerPrefs.SetInt("SYMETIA_INV_RIFLE", 1);
        PlayerPrefs.SetInt("SYMETIA_INV_PAMMO", 40);
        var player = Boot();
        var w = player.GetComponent<Cp67Weapons>();
        Key(KeyCode.Alpha1);
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        Assert.Equal((30, 10), (w.ClipAmmo, w.ReserveAmmo));
        var box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.transform.position = new Vector3(0f, 1.6f, 5f);
        var rb = box.AddComponent<Rigidbody>();
        rb.useGravity = false;
        Host.PressMouse(0);
        Host.Run(1f);
        Host.ReleaseMouse(0);
        Host.Step();
        Assert.InRange(w.ClipAmmo, 20, 22);
        Assert.True(rb.velocity.z > 0f);

        int left = w.ClipAmmo;
        Key(KeyCode.R);
        Assert.True(w.Reloading);
        Fire();
        Assert.Equal(left, w.ClipAmmo);
        Host.Run(1.8f);
        Assert.Equal((30, 10 - 30 + left), (w.ClipAmmo, w.ReserveAmmo));
        Host.PressMouse(0);
        Host.Run(2f);
        Host.ReleaseMouse(0);
        (int clip, int reserve) = (w.ClipAmmo, w.ReserveAmmo);
        Key(KeyCode.R);
        Host.Run(1.8f);
        Assert.Equal((clip + reserve, 0), (w.ClipAmmo, w.ReserveAmmo));
        Key(KeyCode.R);
        Assert.False(w.Reloading);

        Key(KeyCode.H);
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        player.GetComponent<EvolveGames.PlayerController>().enabled = false;
        Host.Step();
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        Assert.False(w.IsDrawn);
        player.GetComponent<EvolveGames.PlayerController>().enabled = true;
        Key(KeyCode.Alpha2);
        Key(KeyCode.Escape);
        Fire();
        Assert.Equal(clip + reserve, w.ClipAmmo);
        Key(KeyCode.Escape);
        Fire();
        Assert.Equal(clip + reserve - 1, w.ClipAmmo);
    }
}
