/*
 * Plays the game through Host. Each test either boots the NewController scene or builds a bare
 * ground-and-player arena, then taps keys and the mouse, moves the player and advances time, and
 * asserts on weapons, enemies, pickups, side missions, NPCs and city events. PlayerPrefs set
 * before Boot are read by the booted scene, so several tests seed inventory, ammo, stats or the
 * collected mask first. Boot, Drone, Fire, MoveTo and Reboot wrap the steps that repeat, and
 * Reboot restarts only after checking that no errors were logged.
 */
using System.Linq;
using PathCreation;
using SYMETIA;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Boots the game scene and steps one frame so its components have started before the player is
    /// looked up.
    /// </summary>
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

    /// <summary>
    /// Counts live transforms by exact name; spawned mission objects are found this way, so a
    /// renamed spawn changes the count.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    static void Fire()
    {
        // Taps button 0, then steps one frame so the weapon handles the tap before the test reads
        // ammo.
        Host.TapMouse(0);
        Host.Step();
    }

    static void MoveTo(GameObject player, Vector3 pos)
    {
        // Teleports, then runs 0.1 s so triggers and pickups react to the new place before
        // anything is asserted.
        player.transform.position = pos;
        Host.Run(0.1f);
    }

    [Fact]
    public void WeaponsDrawFireReloadAndHolster()
    {
        // Prefs are seeded before Boot: the pistol is owned and 20 rounds of its ammo are carried.
        PlayerPrefs.SetInt("SYMETIA_INV_PISTOL", 1);
        PlayerPrefs.SetInt("SYMETIA_INV_EAMMO", 20);
        var player = Boot();
        var w = player.GetComponent<Cp67Weapons>();
        Key(KeyCode.Alpha1);
        // Drawing fills a 12-round clip from the 20 carried, leaving 20 − 12 = 8 in reserve.
        Assert.Equal((12, 8), (w.ClipAmmo, w.ReserveAmmo));
        // A passive drone straight ahead at eye height, in the line of fire.
        var d = Drone(new Vector3(0f, 1.6f, 6f), false);
        Host.Step();
        Fire();
        // One hit leaves it at 25 and turns it aggressive.
        Assert.Equal(25f, d.health);
        Assert.True(d.aggressive);
        Assert.Equal(11, w.ClipAmmo);
        Assert.Contains("11 / 8", Host.GuiLabels);
        // A shot right after the first spends nothing because of the fire rate; after 0.35 s the
        // next shot spends a round.
        Fire();
        Assert.Equal(11, w.ClipAmmo);
        Host.Run(0.35f);
        Fire();
        Assert.Equal(10, w.ClipAmmo);
    }

    [Fact]
    public void WeaponRulesOwnershipRateReloadHolsterAndFreeCursor()
    {
        // Only the rifle is owned, so Alpha1 (pistol) must not draw anything.
        PlayerPrefs.SetInt("SYMETIA_INV_RIFLE", 1);
        PlayerPrefs.SetInt("SYMETIA_INV_PAMMO", 40);
        var player = Boot();
        var w = player.GetComponent<Cp67Weapons>();
        Key(KeyCode.Alpha1);
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        // Rifle: a 30-round clip filled from the 40 carried, 10 left in reserve.
        Assert.Equal((30, 10), (w.ClipAmmo, w.ReserveAmmo));
        // A loose box without gravity in the line of fire; its forward velocity shows that hits
        // push rigidbodies.
        var box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.transform.position = new Vector3(0f, 1.6f, 5f);
        var rb = box.AddComponent<Rigidbody>();
        rb.useGravity = false;
        Host.PressMouse(0);
        Host.Run(1f);
        Host.ReleaseMouse(0);
        Host.Step();
        // Holding the button for 1 s spends 8 to 10 rounds, so automatic fire runs at roughly one
        // shot per 0.1 to 0.125 s.
        Assert.InRange(w.ClipAmmo, 20, 22);
        Assert.True(rb.velocity.z > 0f);

        int left = w.ClipAmmo;
        Key(KeyCode.R);
        // While reloading, a click spends nothing.
        Assert.True(w.Reloading);
        Fire();
        Assert.Equal(left, w.ClipAmmo);
        Host.Run(1.8f);
        // After 1.8 s the clip is full and the reserve has paid the difference: with 21 left in
        // the clip, 10 − 30 + 21 = 1 round remains in reserve.
        Assert.Equal((30, 10 - 30 + left), (w.ClipAmmo, w.ReserveAmmo));
        Host.PressMouse(0);
        Host.Run(2f);
        Host.ReleaseMouse(0);
        (int clip, int reserve) = (w.ClipAmmo, w.ReserveAmmo);
        Key(KeyCode.R);
        Host.Run(1.6f);
        Host.Step(0.3f);
        Assert.Equal((clip + reserve, 0), (w.ClipAmmo, w.ReserveAmmo));
        // With nothing in reserve, R starts no reload.
        Key(KeyCode.R);
        Assert.False(w.Reloading);

        Key(KeyCode.H);
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        // Disabling the player controller puts the drawn rifle away, and Alpha2 cannot draw it
        // while the controller stays disabled.
        player.GetComponent<EvolveGames.PlayerController>().enabled = false;
        Host.Step();
        Assert.False(w.IsDrawn);
        Key(KeyCode.Alpha2);
        Assert.False(w.IsDrawn);
        player.GetComponent<EvolveGames.PlayerController>().enabled = true;
        Key(KeyCode.Alpha2);
        // Escape frees the cursor, and a click then fires nothing; after a second Escape a click
        // spends one round again.
        Key(KeyCode.Escape);
        Fire();
        Assert.Equal(clip + reserve, w.ClipAmmo);
        Key(KeyCode.Escape);
        Fire();
        Assert.Equal(clip + reserve - 1, w.ClipAmmo);
    }

    [Fact]
    public void PatrolDroneThatSeesThePlayerShootsAndItsBoltHurts()
    {
        var player = Boot();
        // Teleports to a spot in the booted city where a patrolling drone can see the player;
        // within a second its bolt must lower health from 100.
        MoveTo(player, new Vector3(-120f, 0f, 140f));
        Host.Run(1f);
        Assert.True(Cp67PlayerHealth.Instance.health < 100f);
    }

    static Cp67PlayerHealth Arena()
    {
        // Bare scene: ground and a player at the origin with health added, without the game's own
        // scene or HUD.
        Scenes.Ground();
        return Scenes.Player(Vector3.zero).AddComponent<Cp67PlayerHealth>();
    }

    [Fact]
    public void EnemiesPatrolChaseNeedSightAndBoltsHurtOnlyThePlayer()
    {
        var hp = Arena();
        // The passive drone must wander, moving away from its start but staying within 13.5 of it.
        // The aggressive one starts at x = 20 and must chase to within 1 of the player's x in 4 s.
        var passive = Drone(new Vector3(0f, 6f, 10f), false);
        // A wide slab at y = 3 lies between the drones at y = 6 and the player. While it stands,
        // no shot lands. Once it is destroyed, a bolt takes 8 health within 0.5 s.
        var roof = GameObject.CreatePrimitive(PrimitiveType.Cube);
        roof.transform.position = Vector3.up * 3f;
        roof.transform.localScale = new Vector3(30f, 0.5f, 30f);
        var hunter = Drone(new Vector3(20f, 6f, 0f), true);
        Host.Run(4f);
        Assert.NotEqual(new Vector3(0f, 6f, 10f), passive.transform.position);
        Assert.InRange(Vector3.Distance(passive.transform.position, new Vector3(0f, 6f, 10f)), 0.01f, 13.5f);
        Assert.InRange(hunter.transform.position.x, -1f, 1f);
        Assert.Equal(100f, hp.health);
        Object.Destroy(roof);
        Host.Run(0.5f);
        Assert.Equal(92f, hp.health);

        Object.Destroy(hunter.gameObject);
        var guard = new GameObject("Guard").AddComponent<Cp67EnemyGuard>();
        guard.transform.position = new Vector3(0f, 0f, 60f);
        Host.Step();
        // Two bolts: one with no owner fired at the guard from 3 units in front, and one owned by
        // the guard fired back toward the player. After 3 s the guard must be at 80, the player at
        // 82, and no SYMETIA_Bolt object may remain.
        Cp67Projectile.Spawn(new Vector3(0f, 1f, 57f), Vector3.forward, 10f, null);
        Cp67Projectile.Spawn(new Vector3(0f, 1.2f, 62f), Vector3.back, 10f, guard.gameObject);
        Host.Run(3f);
        Assert.Equal(80f, guard.health);
        Assert.Equal(82f, hp.health);
        Assert.Equal(0, Count("SYMETIA_Bolt"));
    }

    [Fact]
    public void GuardWalksUpAndShootsAndEachDeathDropsAndCountsOnce()
    {
        var hp = Arena();
        var guard = new GameObject("Guard").AddComponent<Cp67EnemyGuard>();
        // Starting 30 away, the guard must walk up, stop between 11 and 12.7 from the player
        // within 5 s, and have shot by then.
        guard.transform.position = new Vector3(0f, 0f, 30f);
        Host.Run(5f);
        Assert.InRange(guard.transform.position.z, 11f, 12.7f);
        Assert.True(hp.health < 100f);

        // The kill stat starts at 8. The drone kill makes 9, which gives the first-kill
        // achievement but not the hunter one. The guard's death makes 10 and unlocks it, so guards
        // count toward drone_kills too.
        PlayerPrefs.SetInt("SYMETIA_STAT_drone_kills", 8);
        var drone = Drone(new Vector3(5f, 6f, 5f), false);
        Host.Step();
        drone.TakeDamage(50f);
        Host.Step();
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_FIRST_KILL));
        Assert.False(Cp67Achievements.IsUnlocked(Symetia.ACH_DRONE_HUNTER));
        // The second hit lands on a dead guard and must not count again: the stat ends at exactly
        // 10, with exactly two pickups dropped, one per death.
        guard.TakeDamage(80f);
        guard.TakeDamage(80f);
        Host.Run(0.1f);
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_DRONE_HUNTER));
        Assert.Equal(10, Cp67Achievements.GetStat("drone_kills"));
        Assert.Equal(2, Object.FindObjectsOfType<Cp67Pickup>().Length);
        // Destroyed objects compare as false, so this checks that both are gone.
        Assert.False(guard || drone);
    }

    static GameObject Reboot()
    {
        // Fails if the previous run logged an error. After Reset the scenes are registered again
        // before Boot.
        Assert.Empty(Host.Errors);
        Host.Reset();
        Scenes.RegisterAll();
        return Boot();
    }

    /// <summary>
    /// First pickup of the given kind; Linq's First throws if there is none.
    /// </summary>
    static Cp67Pickup Pickup(Cp67Pickup.Kind kind) => Object.FindObjectsOfType<Cp67Pickup>().First(p => p.kind == kind);

    [Fact]
    public void PatrolDronesDownGiveTheRifleOnce()
    {
        var player = Boot();
        var drones = Object.FindObjectsOfType<Cp67EnemyDrone>();
        var patrol = drones.Where(d => d.aggressive).ToArray();
        // The booted city holds 14 drones, 6 of them on patrol, plus 1 pistol, 7 semki and 5 lore
        // pickups.
        Assert.Equal((14, 6), (drones.Length, patrol.Length));
        Assert.Equal((1, 7, 5), (Count("SYMETIA_Pickup_Pistol"), Count("SYMETIA_Pickup_Semki"), Count("SYMETIA_Pickup_Lore")));
        drones.First(d => !d.aggressive).TakeDamage(30f);
        for (int i = 0; i < 6; i++)
        {
            patrol[i].TakeDamage(50f);
            Host.Step();
            // After the second kill 4 remain and no message shows; after the third kill 3 remain
            // and the countdown message is shown.
            if (i is 1 or 2) Assert.Equal(i == 2, Shown("3 patrol drones left"));
        }
        // Reporting the last kill a second time must not drop a second rifle.
        Cp67SideMissions.Instance.OnEnemyKilled(patrol[5]);
        Assert.Equal(1, Count("SYMETIA_Pickup_Rifle"));
        MoveTo(player, Pickup(Cp67Pickup.Kind.Rifle).transform.position);
        Host.Step();
        Key(KeyCode.Alpha2);
        Assert.Equal(30, player.GetComponent<Cp67Weapons>().ClipAmmo);
        // After a restart only 14 − 6 = 8 drones come back, so cleared patrol drones stay gone.
        Reboot();
        Assert.Equal(8, Object.FindObjectsOfType<Cp67EnemyDrone>().Length);
    }

    [Fact]
    public void SideMissionsSkipWhatWasCollected()
    {
        // Bit 6 (64) marks one semki as already collected, so only 6 of the 7 spawn.
        PlayerPrefs.SetInt("SYMETIA_SEMKI_MASK", 64);
        var player = Boot();
        Assert.Equal(6, Count("SYMETIA_Pickup_Semki"));
        foreach (var kind in new[] { Cp67Pickup.Kind.Pistol, Cp67Pickup.Kind.Semki, Cp67Pickup.Kind.Lore })
            MoveTo(player, Pickup(kind).transform.position);
        Host.Step();
        // Collecting the first semki found sets bit 0: 64 | 1 = 65.
        Assert.Equal(65, PlayerPrefs.GetInt("SYMETIA_SEMKI_MASK"));
        Reboot();
        // Collected pickups stay gone after a restart: 1 − 1 pistol, 6 − 1 semki, 5 − 1 lore.
        Assert.Equal((0, 5, 4), (Count("SYMETIA_Pickup_Pistol"), Count("SYMETIA_Pickup_Semki"), Count("SYMETIA_Pickup_Lore")));
    }

    [Fact]
    public void RaceRingsInOrderWithin67Seconds()
    {
        var player = Boot();
        // Two paths named Road and Lane are added; the hops below run along Road at z = 100.
        new GameObject("Road").AddComponent<PathCreator>().path = new VertexPath(new[] { new Vector3(0f, 0f, 100f), new Vector3(450f, 0f, 100f) }, false);
        new GameObject("Lane").AddComponent<PathCreator>().path = new VertexPath(new[] { new Vector3(0f, 0f, 60f), new Vector3(50f, 0f, 60f) }, false);
        var start = Go("SYMETIA_Beacon").transform.position;
        MoveTo(player, start);
        // Standing on the beacon starts the race and shows only the first ring.
        Assert.Equal((1, 0), (Count("SYMETIA_RaceRing_1"), Count("SYMETIA_RaceRing_2")));
        MoveTo(player, new Vector3(100f, 0f, 100f));
        // An out-of-order checkpoint changes nothing: ring 1 is still the one shown.
        Cp67SideMissions.Instance.OnCheckpoint(1);
        Assert.Equal((1, 0), (Count("SYMETIA_RaceRing_1"), Count("SYMETIA_RaceRing_2")));
        // Past the 67 s limit the race fails and its ring is removed.
        Host.Run(68f, 0.1f);
        Assert.True(Shown("Time's up!"));
        Assert.Equal(0, Count("SYMETIA_RaceRing_1"));
        MoveTo(player, start);
        // After a restart, eight hops 50 apart along z = 100 pass every ring in order, far inside
        // the limit. Finishing unlocks the achievement and removes the beacon.
        for (int i = 1; i <= 8; i++)
            MoveTo(player, new Vector3(50f * i, 0f, 100f));
        Assert.True(Shown("Race complete!"));
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_RACE));
        Assert.Equal(0, Count("SYMETIA_Beacon"));
    }

    [Fact]
    public void ColleaguesWalkAndTalk()
    {
        var player = Boot();
        var colleagues = Object.FindObjectsOfType<Cp67TalkableNpc>();
        Assert.Equal(3, colleagues.Length);
        // All three colleagues must have moved within 1 s.
        var was = colleagues.Select(c => c.transform.position).ToArray();
        Host.Run(1f);
        for (int i = 0; i < 3; i++)
            Assert.NotEqual(was[i], colleagues[i].transform.position);
        var npc = colleagues.First(c => c.name == "SYMETIA_Colleague_0");
        var walker = npc.GetComponent<Cp67AmbientWalker>();
        // One unit from the colleague the talk prompt shows. Each Return advances the dialog,
        // which keeps the walker disabled until the last line closes.
        MoveTo(player, npc.transform.position + Vector3.right);
        Assert.True(Shown("Enter — talk"));
        Key(KeyCode.Return);
        Assert.True(Shown("Colleague: Marcus, up all night again?"));
        Assert.False(walker.enabled);
        Key(KeyCode.Return);
        Assert.True(Shown("Real coffee in City 67"));
        Key(KeyCode.Return);
        Assert.True(walker.enabled);
        Assert.False(Cp67Hud.DialogActive);
    }

    [Fact]
    public void CityEventsComeWhenTheirTimersDo()
    {
        Arena();
        new GameObject("Hud").AddComponent<Cp67Hud>();
        new GameObject("CityLife").AddComponent<Cp67CityLife>();
        for (int i = 0; i < 2; i++)
            new GameObject("Car").AddComponent<Cp67TrafficCar>().transform.position = new Vector3(10f * i, 0f, 20f);
        new GameObject("Ped").AddComponent<Cp67TrafficPed>().transform.position = new Vector3(5f, 0f, 10f);
        var first = new System.Collections.Generic.Dictionary<string, float>();
        // Steps 0.25 s at a time up to 320 s, noting when each event object first exists; all
        // three must appear, the earliest between 35 and 70 s.
        while (Time.time < 320f)
        {
            Host.Step(0.25f);
            foreach (var e in new[] { "SYMETIA_PoliceLight", "SYMETIA_ScanDrone", "SYMETIA_Hazard" })
                if (Count(e) > 0 && !first.ContainsKey(e)) first[e] = Time.time;
        }
        Assert.Equal(3, first.Count);
        Assert.InRange(first.Values.Min(), 35f, 70f);
    }

    [Fact]
    public void TalkFollowsLanguageAndDistanceAndTheWalkerResumes()
    {
        // Language 0 selects the Russian lines and prompt.
        langue_setting.langue = 0;
        var player = Arena().gameObject;
        new GameObject("Hud").AddComponent<Cp67Hud>();
        var npc = new GameObject("Npc");
        npc.transform.position = new Vector3(0f, 0f, 5f);
        var walker = npc.AddComponent<Cp67AmbientWalker>();
        walker.wanderRadius = 0.5f;
        var talk = npc.AddComponent<Cp67TalkableNpc>();
        talk.linesRu = new[] { "Привет" };
        talk.linesEn = new[] { "Hi" };
        // Return pressed from 5 units away does nothing.
        Key(KeyCode.Return);
        Assert.False(Shown("Enter — поговорить") || Cp67Hud.DialogActive);
        // At 1.5 units away the prompt shows.
        MoveTo(player, new Vector3(0f, 0f, 3.5f));
        Assert.True(Shown("Enter — поговорить"));
        Key(KeyCode.Return);
        Assert.True(Shown("Привет"));
        Assert.False(walker.enabled);
        // The NPC turns to face the player, who is on its −z side.
        Assert.True(npc.transform.forward.z < -0.99f);
        // Replacing the dialog and closing it does not resume the walker at once: it stays off
        // through 20 s and is back by 31 s.
        Cp67Hud.ShowDialog(new[] { "Other" });
        Host.Step();
        Key(KeyCode.Return);
        Host.Run(20f);
        Assert.False(walker.enabled);
        Host.Run(11f);
        Assert.True(walker.enabled);
    }

    [Fact]
    public void WalkerWandersWithinItsRadiusOnTheGround()
    {
        Scenes.Ground();
        var step = new GameObject("Step").AddComponent<BoxCollider>();
        // A step 0.5 high covers x 0 to 10 and z −10 to 10. The walker starts 0.2 off its edge, so
        // its wander radius of 5 reaches both ground and step.
        step.center = new Vector3(5f, 0.25f, 0f);
        step.size = new Vector3(10f, 0.5f, 20f);
        var walker = new GameObject("Walker").AddComponent<Cp67AmbientWalker>();
        walker.transform.position = new Vector3(-0.2f, 1f, 0f);
        walker.wanderRadius = 5f;
        var heights = new System.Collections.Generic.HashSet<float>();
        float far = 0f;
        // 1200 steps of 0.05 s make a minute of walking; distance is measured from the start at x
        // = −0.2.
        for (int i = 0; i < 1200; i++)
        {
            Host.Step(0.05f);
            var p = walker.transform.position;
            heights.Add(p.y);
            far = Mathf.Max(far, new Vector2(p.x + 0.2f, p.z).magnitude);
        }
        // Only the ground (0) and step-top (0.5) heights may appear. The walker must roam at least
        // 2 from its start and never beyond its radius of 5 plus 0.1.
        Assert.Equal(new[] { 0f, 0.5f }, heights.OrderBy(h => h));
        Assert.InRange(far, 2f, 5.1f);
    }
}
