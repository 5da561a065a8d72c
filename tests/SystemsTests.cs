/*
 * Checks the game-wide systems set up when a scene loads: per-scene setup, menu and dialog
 * restyling, achievements, HUD, inventory, pickups and player health. Game boots NewController,
 * steps once and returns the player. Load reloads a scene and steps once, so per-scene setup has
 * run before any assertion. Count finds objects by name, inactive ones included, and Setup returns
 * the latest initialization log line, whose tail lists the home, doska and warbase positions.
 * Progress is kept in PlayerPrefs under SYMETIA_ keys, so tests seed or read those keys directly.
 */
using System.Linq;
using EvolveGames;
using SYMETIA;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SystemsTests : GameTest
{
    static GameObject Game()
    {
        Host.Boot("NewController");
        Host.Step();
        return Symetia.FindPlayer();
    }

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Step();
    }

    static int Count(string name) => Object.FindObjectsOfType<Transform>(true).Count(t => t.name == name);
    /// <summary>
    /// Enumerable.Last throws if no matching line was logged, so Setup must follow a load that ran
    /// setup.
    /// </summary>
    static string Setup() => Host.Log.Last(l => l.Contains("Systems initialized"));

    [Fact]
    public void BootstrapSetsUpEachLoadedScene()
    {
        // In the menu scene only the menu restyle exists, with no systems root.
        Host.Boot("menu");
        Load("menu");
        Assert.Equal(1, Count("SYMETIA_MenuRestyle"));
        Assert.Equal(0, Count("SYMETIA_Systems"));

        // Loading NewController adds health, inventory and weapons to the player and logs the
        // default positions. It also spawns the van with its beacon light, the Lada with its
        // controller and six walkers, and removes the menu restyle.
        Load("NewController");
        var player = Symetia.FindPlayer();
        Assert.NotNull(player.GetComponent<Cp67PlayerHealth>());
        Assert.NotNull(player.GetComponent<Cp67Inventory>());
        Assert.NotNull(player.GetComponent<Cp67Weapons>());
        Assert.EndsWith("home=(0.00, 0.00, -10.00) doska=(30.00, 0.00, 20.00) warbase=(-120.00, 0.00, 140.00)", Setup());
        var van = Go("SYMETIA_Bukhanka");
        Assert.NotNull(van.GetComponent<Cp67FlyingVehicle>());
        Assert.NotNull(van.transform.Find("BukhankaBeacon").GetComponent<Light>());
        Assert.NotNull(Go("SYMETIA_Lada67").GetComponent<Cp67CarController>());
        Assert.Equal(6, Object.FindObjectsOfType<Cp67AmbientWalker>().Length);
        Assert.Equal(0, Count("SYMETIA_MenuRestyle"));

        // doska and warbase objects kept across loads with DontDestroyOnLoad replace the defaults
        // in the log, even with warbase inactive. doska's position also becomes the city life
        // officePos.
        var doska = new GameObject("doska");
        doska.transform.position = new Vector3(50f, 0f, 5f);
        var warbase = new GameObject("warbase");
        warbase.transform.position = new Vector3(-60f, 0f, 70f);
        warbase.SetActive(false);
        Object.DontDestroyOnLoad(doska);
        Object.DontDestroyOnLoad(warbase);
        // With ACH_BUKHANKA already unlocked, the reload still has one van but no beacon.
        Cp67Achievements.Unlock(Symetia.ACH_BUKHANKA);
        Load("NewController");
        Assert.EndsWith("doska=(50.00, 0.00, 5.00) warbase=(-60.00, 0.00, 70.00)", Setup());
        Assert.Equal(doska.transform.position, Object.FindObjectOfType<Cp67CityLife>().officePos);
        // The second load must not duplicate the systems root, HUD, player inventory or walkers.
        Assert.Equal(1, Count("SYMETIA_Systems"));
        Assert.Single(Object.FindObjectsOfType<Cp67Hud>());
        Assert.Single(Symetia.FindPlayer().GetComponents<Cp67Inventory>());
        Assert.Equal(1, Count("SYMETIA_Bukhanka"));
        Assert.Equal(0, Count("BukhankaBeacon"));
        Assert.Equal(6, Object.FindObjectsOfType<Cp67AmbientWalker>().Length);
    }

    [Fact]
    public void MenuRestyleSkinsTheMenuAndGuardsTheResolution()
    {
        // A 1000x700 request in the menu ends up 1920 wide, while the later 1024x600 request keeps
        // 1024.
        Screen.SetResolution(1000, 700, true);
        Host.Boot("menu");
        Assert.Equal(1920, Screen.width);
        var world = Scenes.Canvas("WorldCanvas");
        // A world-space canvas gets no CanvasScaler, while the screen-space Canvas does.
        world.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        Host.Step();
        Assert.NotNull(Go("Canvas").GetComponent<CanvasScaler>());
        Assert.Null(world.GetComponent<CanvasScaler>());
        var bg = Find<Image>("Background");
        Assert.Equal("menu_bg", bg.sprite.name);
        Assert.Null(Find<Image>("OptionsPanel").sprite);
        var play = Find<Button>("onClickPlay");
        Assert.Equal(new Color(0.05f, 0.08f, 0.13f, 0.88f), play.GetComponent<Image>().color);
        Assert.Equal(Color.white, play.GetComponentInChildren<TMP_Text>().color);
        Assert.Equal("CYBER PANOPTICON", Text("SYMETIA_Title"));
        Assert.Equal(new Color(1f, 0.40f, 0.65f), Find<TMP_Text>("Title").color);
        Assert.Equal("City 67 build 1.0", Text("SYMETIA_Version"));

        Screen.SetResolution(1024, 600, true);
        Load("menu");
        // When Title already reads Cyber Panopticon after the reload, no separate SYMETIA_Title is
        // added. Title instead gets a different colour and bold style, and the version label still
        // appears once.
        Find<TMP_Text>("Title").text = "Cyber Panopticon";
        Host.Step();
        Assert.Equal(1024, Screen.width);
        Assert.Equal(0, Count("SYMETIA_Title"));
        Assert.Equal(new Color(0.25f, 0.85f, 1f), Find<TMP_Text>("Title").color);
        Assert.Equal(FontStyles.Bold, Find<TMP_Text>("Title").fontStyle);
        Assert.Equal(1, Count("SYMETIA_Version"));
    }

    [Fact]
    public void UiRestyleStylesTheGameDialogPanels()
    {
        // No step after Boot, so the label colour and tiny text are set before the restyle runs on
        // the first step.
        Host.Boot("NewController");
        var label = Go("HomeText").GetComponentInChildren<TMP_Text>(true);
        label.color = Color.black;
        var tiny = Scenes.Text("Tiny", Go("HUD").transform, "1");
        tiny.fontSize = 8f;
        Host.Step();
        var panel = Find<Image>("HomeText");
        Assert.Equal(new Color(0.045f, 0.075f, 0.12f, 0.88f), panel.color);
        Assert.NotNull(panel.transform.Find("SYMETIA_Line").GetComponent<Image>());
        Assert.Equal(Color.white, label.color);
        // The regular label gets outline 0.08 and white text, while the text at font size 8 gets
        // no outline.
        Assert.Equal(0.08f, label.outlineWidth);
        Assert.Equal(0f, tiny.outlineWidth);
        Assert.Equal(Color.white, Find<Image>("PauseMenuPanel").color);
        Assert.NotNull(Go("HUD").GetComponent<CanvasScaler>());
    }

    [Fact]
    public void AchievementsUnlockOnceSaveCountAndToastInTurn()
    {
        // Unlocking ACH_RADIO twice still yields one toast. Each unlock saves 1 under SYMETIA_ACH_
        // followed by the id.
        Host.Boot("menu");
        Cp67Achievements.Unlock(Symetia.ACH_RADIO);
        Cp67Achievements.Unlock(Symetia.ACH_RACE);
        Cp67Achievements.Unlock(Symetia.ACH_RADIO);
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_RADIO));
        Assert.Equal(1, PlayerPrefs.GetInt("SYMETIA_ACH_ACH_RACE"));
        Assert.False(Cp67Achievements.IsUnlocked(Symetia.ACH_SEMKI));
        Host.Step();
        // Toasts queue: the first stays for about 4 s, then the next shows, and by about 8 s no
        // label remains.
        Assert.True(Shown("Achievement unlocked!") && Shown("City 67 Melomane"));
        Host.Run(3.9f);
        Assert.True(Shown("City 67 Melomane"));
        Host.Run(0.2f);
        Assert.True(Shown("City 67 Racer"));
        Host.Run(4f);
        Assert.Empty(Host.GuiLabels);

        // Bump adds the given amount, 1 by default, and returns the new total. A stat never bumped
        // reads 0.
        Assert.Equal(2, Cp67Achievements.Bump("drone_kills", 2));
        Assert.Equal(3, Cp67Achievements.Bump("drone_kills"));
        Assert.Equal(3, Cp67Achievements.GetStat("drone_kills"));
        Assert.Equal(0, Cp67Achievements.GetStat("horns"));
    }

    [Fact]
    public void HudShowsNoticesPromptsDialogsAndGameplayBars()
    {
        var player = Game();
        // A notice with duration 1 is gone after 1.1 s, while the HP bar stays.
        Cp67Hud.Notify("Hello", 1f);
        Host.Step();
        Assert.True(Shown("Hello") && Shown("HP 100"));
        Host.Run(1.1f);
        Assert.False(Shown("Hello"));

        // A prompt stays shown while it is re-sent every frame and disappears within 0.05 s once
        // that stops.
        for (int i = 0; i < 5; i++) { Cp67Hud.Prompt("E - open"); Host.Step(); }
        Assert.True(Shown("E - open"));
        Host.Run(0.05f);
        Assert.False(Shown("E - open"));

        int done = 0;
        // Each Return advances one line. The callback runs once, only after the last line closes
        // the dialog.
        Cp67Hud.ShowDialog(new[] { "Line one", "Line two" }, () => done++);
        Host.Step();
        Assert.True(Shown("Line one") && Cp67Hud.DialogActive);
        Key(KeyCode.Return);
        Assert.True(Shown("Line two"));
        Assert.Equal(0, done);
        Key(KeyCode.Return);
        Assert.Equal(1, done);
        Assert.False(Shown("Line two") || Cp67Hud.DialogActive);

        Cp67Inventory.Instance.hasPistol = true;
        Cp67Inventory.Instance.energyAmmo = 24;
        // With a pistol and 24 energy ammo, key 1 selects the ZH-9 and shows a magazine of 12 /
        // 12.
        Key(KeyCode.Alpha1);
        Assert.True(Shown("ZH-9 'Zhuk'") && Shown("12 / 12"));

        // With PlayerController disabled and a dialog up, the HP and ammo displays are hidden and
        // GameplayHudAllowed is false.
        player.GetComponent<PlayerController>().enabled = false;
        Cp67Hud.ShowDialog(new[] { "Cutscene" });
        Host.Step();
        Assert.True(Shown("Cutscene"));
        Assert.False(Shown("HP ") || Shown("/ 12") || Cp67Hud.GameplayHudAllowed);
    }

    [Fact]
    public void InventoryLoadsSavesOpensAndUsesMedkits()
    {
        // Values seeded before boot are loaded by the inventory. Lore items are joined by '|' and
        // each splits on '~', and the inventory list shows the second half.
        PlayerPrefs.SetInt("SYMETIA_INV_MEDKITS", 2);
        PlayerPrefs.SetInt("SYMETIA_INV_SEMKI", 3);
        PlayerPrefs.SetInt("SYMETIA_INV_RIFLE", 1);
        PlayerPrefs.SetString("SYMETIA_INV_LORE", "Запись~Record|Второе~Second");
        var player = Game();
        var inv = Cp67Inventory.Instance;
        Assert.Equal(new[] { 2, 3 }, new[] { inv.medkits, inv.semki });
        Assert.True(inv.hasRifle && !inv.hasPistol);
        Assert.Equal(new[] { "Запись~Record", "Второе~Second" }, inv.loreItems);

        Key(KeyCode.Tab);
        Assert.True(Shown("INVENTORY") && Shown("Semki: 3/7") && Shown("• Second"));
        Key(KeyCode.Tab);
        Assert.False(Shown("INVENTORY"));

        // Q at full health keeps the medkit. After 70 damage, one medkit raises health from 30 to
        // 80 and saves the new count of 1.
        Key(KeyCode.Q);
        Assert.Equal(2, inv.medkits);
        Cp67PlayerHealth.Instance.TakeDamage(70f);
        Key(KeyCode.Q);
        Assert.Equal(1, inv.medkits);
        Assert.Equal(80f, Cp67PlayerHealth.Instance.health);
        Assert.Equal(1, PlayerPrefs.GetInt("SYMETIA_INV_MEDKITS"));

        // Tab does not open the inventory while PlayerController is disabled.
        player.GetComponent<PlayerController>().enabled = false;
        Key(KeyCode.Tab);
        Assert.False(Shown("INVENTORY"));

        // Saving an empty list writes an empty lore string, and loading it back yields no items
        // rather than one empty entry.
        inv.loreItems.Clear();
        inv.Save();
        inv.Load();
        Assert.Empty(inv.loreItems);
        Assert.Equal("", PlayerPrefs.GetString("SYMETIA_INV_LORE", "x"));
    }

    [Fact]
    public void PickupsAreCollectedByThePlayerOnly()
    {
        var player = Game();
        var inv = Cp67Inventory.Instance;
        // One pickup of every Kind is placed half a unit above the player, so all are collected
        // within 0.1 s.
        var at = player.transform.position + Vector3.up * 0.5f;
        foreach (Cp67Pickup.Kind kind in System.Enum.GetValues(typeof(Cp67Pickup.Kind)))
            Cp67Pickup.Spawn(kind, at, "Записка", "Note");
        // A crate with a kinematic body sits on a medkit, and the medkit must survive because only
        // the player collects.
        var box = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
        box.GetComponent<Rigidbody>().isKinematic = true;
        box.transform.position = new Vector3(5f, 0.5f, 5f);
        var kept = Cp67Pickup.Spawn(Cp67Pickup.Kind.Medkit, box.transform.position);
        Host.Run(0.1f);
        // Expected totals are 36 energy and 90 pulse ammo with one medkit and one semki. Pulse
        // ammo is also saved under SYMETIA_INV_PAMMO.
        Assert.Equal(new[] { 1, 12 + 24, 30 + 60, 1 }, new[] { inv.medkits, inv.energyAmmo, inv.pulseAmmo, inv.semki });
        Assert.True(inv.hasPistol && inv.hasRifle);
        Assert.Equal(new[] { "Записка~Note" }, inv.loreItems);
        Assert.Equal(90, PlayerPrefs.GetInt("SYMETIA_INV_PAMMO"));
        Assert.Equal("Записка~Note", PlayerPrefs.GetString("SYMETIA_INV_LORE"));
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_GUN_FOUND));
        Assert.True(Shown("Record added to inventory (Tab): Note"));
        Assert.DoesNotContain(Object.FindObjectsOfType<Cp67Pickup>(), p => p.transform.position == at);
        // Unity's bool conversion is true only while the object is not destroyed, so kept proves
        // the crate did not collect the medkit.
        Assert.True(kept);

        // Collecting the seventh semki shows 7/7 and unlocks ACH_SEMKI.
        inv.semki = 6;
        Cp67Pickup.Spawn(Cp67Pickup.Kind.Semki, at);
        Host.Run(0.1f);
        Assert.True(Shown("A stash of semki! (7/7)"));
        Assert.True(Cp67Achievements.IsUnlocked(Symetia.ACH_SEMKI));

        // With the inventory destroyed, a pickup on the player stays, so collection needs a live
        // inventory.
        Object.Destroy(inv);
        Host.Step();
        var stays = Cp67Pickup.Spawn(Cp67Pickup.Kind.Medkit, at);
        Host.Run(0.1f);
        Assert.True(stays);
    }

    [Fact]
    public void PlayerHealthTakesDamageRegeneratesAndRespawnsAtHome()
    {
        var player = Game();
        var hp = Cp67PlayerHealth.Instance;
        // Worked case: 30 damage leaves 70, and health is unchanged for the next 5.9 s. By 7 s it
        // has regenerated to between 73 and 75, and Heal caps at 100.
        hp.TakeDamage(30f);
        Assert.Equal(70f, hp.health);
        Host.Run(5.9f);
        Assert.Equal(70f, hp.health);
        Host.Run(1.1f);
        Assert.InRange(hp.health, 73f, 75f);
        hp.Heal(500f);
        Assert.Equal(100f, hp.health);

        // 150 damage at full health respawns the player at home (0,0,-10), lifted to y 1.2, with
        // 50 health. The CharacterController is enabled and a wake-up notice shows.
        hp.TakeDamage(150f);
        Assert.Equal(50f, hp.health);
        Assert.Equal(new Vector3(0f, 1.2f, -10f), player.transform.position);
        Assert.True(player.GetComponent<CharacterController>().enabled);
        Host.Step();
        Assert.True(Shown("You woke up at home"));
        hp.TakeDamage(10f);
        Assert.Equal(40f, hp.health);
    }
}
