/*
 * Hooks scene loading so that each loaded scene gets SYMETIA objects. The achievements singleton
 * is ensured every time, and the scene named "menu" gets a restyle object. Scenes accepted by
 * Symetia.IsGameScene get one "SYMETIA_Systems" root carrying the HUD, missions, traffic lights,
 * props, UI restyle and city-life components. Game setup then completes the player's components
 * and finds the home and two other landmarks, with fallbacks. It passes them to missions and city
 * life and spawns vehicles and walkers near home. Checks by object name keep a repeated call for a
 * scene from adding the same objects twice.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SYMETIA
{
    /// <summary>Attaches all SYMETIA systems after each scene load.</summary>
    public static class Cp67Bootstrap
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Init()
        {
            // Runs once the first scene's objects exist; later scenes are set up by the sceneLoaded
            // handler.
            SceneManager.sceneLoaded += OnSceneLoaded;
            // The first scene is set up directly; duplicate work is avoided by the name checks
            // further down.
            TrySetup(SceneManager.GetActiveScene());
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            TrySetup(scene);
        }

        private static void TrySetup(Scene scene)
        {
            // Any exception is logged here instead of escaping into the scene-load callback.
            try
            {
                // The value is unused; reading Instance is what creates the persistent object.
                var ach = Cp67Achievements.Instance; // ensure persistent instance exists
                Cp67MenuRestyle.FixResolutionIfBroken();
                // The menu scene stops here, so it never receives game systems.
                if (scene.name == "menu")
                {
                    if (GameObject.Find("SYMETIA_MenuRestyle") == null)
                    {
                        var go = new GameObject("SYMETIA_MenuRestyle");
                        go.AddComponent<Cp67MenuRestyle>();
                    }
                    return;
                }
                if (!Symetia.IsGameScene(scene.name)) return;
                SetupGameScene();
            }
            catch (Exception e)
            {
                Debug.LogError("[SYMETIA] Bootstrap error: " + e);
            }
        }

        private static void SetupGameScene()
        {
            // An existing root with this name means the scene was already set up, so nothing,
            // including the vehicles and walkers, is added again.
            if (GameObject.Find("SYMETIA_Systems") != null) return;
            var root = new GameObject("SYMETIA_Systems");
            var hud = root.AddComponent<Cp67Hud>();
            var missions = root.AddComponent<Cp67SideMissions>();
            var lights = root.AddComponent<Cp67TrafficLights>();
            var props = root.AddComponent<Cp67StreetProps>();
            var ui = root.AddComponent<Cp67UiRestyle>();
            var city = root.AddComponent<Cp67CityLife>();

            // Player components are added only when absent, so ones already on the player are
            // kept.
            var player = Symetia.FindPlayer();
            if (player != null)
            {
                if (player.GetComponent<Cp67PlayerHealth>() == null)
                    player.AddComponent<Cp67PlayerHealth>();
                if (player.GetComponent<Cp67Inventory>() == null)
                    player.AddComponent<Cp67Inventory>();
                if (player.GetComponent<Cp67Weapons>() == null)
                    player.AddComponent<Cp67Weapons>();
            }

            // Missing landmarks fall back to fixed offsets from home; for example, home (0,0,0)
            // gives doska (30,0,30) and warbase (-120,0,150).
            Vector3 home = LandmarkHome(player);
            Vector3 doska = LandmarkByName("doska", home + new Vector3(30f, 0f, 30f));
            Vector3 warbase = LandmarkByName("warbase", home + new Vector3(-120f, 0f, 150f));
            city.officePos = doska;
            city.homePos = home;

            // Each step has its own try, so one failing init or spawn still lets the rest run and
            // the final log print.
            try { missions.Init(home, doska, warbase); }
            catch (Exception e) { Debug.LogError("[SYMETIA] SideMissions init error: " + e); }

            try { SpawnBukhanka(home); }
            catch (Exception e) { Debug.LogError("[SYMETIA] Bukhanka spawn error: " + e); }

            try { SpawnLadaPlayerCar(home); }
            catch (Exception e) { Debug.LogError("[SYMETIA] Lada spawn error: " + e); }

            try { SpawnAmbientWalkers(home, doska); }
            catch (Exception e) { Debug.LogError("[SYMETIA] Walkers spawn error: " + e); }

            Debug.Log("[SYMETIA] Systems initialized. home=" + home + " doska=" + doska + " warbase=" + warbase);
        }

        private static Vector3 LandmarkHome(GameObject player)
        {
            // Prefers the teleport_mission object of the first teleport_to_home found, including
            // inactive ones. Otherwise it uses that component's own position, then the player's
            // position, then the world origin.
            var locker = UnityEngine.Object.FindObjectOfType<teleport_to_home>(true);
            if (locker != null && locker.teleport_mission != null) return locker.teleport_mission.transform.position;
            if (locker != null) return locker.transform.position;
            return player != null ? player.transform.position : Vector3.zero;
        }

        private static Vector3 LandmarkByName(string objName, Vector3 fallback)
        {
            // GameObject.Find sees only active objects; the loop over every Transform, inactive
            // included, returns the first one with a matching name.
            var go = GameObject.Find(objName);
            if (go != null) return go.transform.position;
            foreach (var tr in UnityEngine.Object.FindObjectsOfType<Transform>(true))
                if (tr.name == objName) return tr.position;
            return fallback;
        }

        private static Vector3 GroundAt(Vector3 pos)
        {
            RaycastHit hit;
            // Casts from 40 units above straight down for 300 units on all layers, ignoring
            // triggers; a point at y 0 is therefore searched from y 40 down to y -260. With no
            // hit, the input position is returned unchanged.
            if (Physics.Raycast(pos + Vector3.up * 40f, Vector3.down, out hit, 300f, ~0, QueryTriggerInteraction.Ignore))
                return hit.point;
            return pos;
        }

        private static void SpawnBukhanka(Vector3 home)
        {
            var prefab = Resources.Load<GameObject>("SYMETIA/Prefabs/Bukhanka");
            Vector3 pos = GroundAt(home + new Vector3(18f, 0f, -6f)) + Vector3.up * 0.8f;
            GameObject car;
            if (prefab != null)
            {
                // The prefab's own rotation is replaced by a yaw of -90 degrees.
                car = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0f, -90f, 0f));
            }
            else
            {
                // The fallback is a grey box: the cube's own collider is destroyed, and the parent
                // gets a BoxCollider with the same 2 × 1.8 × 4.4 size and 0.9 lift.
                car = new GameObject("SYMETIA_Bukhanka_Fallback");
                car.transform.position = pos;
                var body = GameObject.CreatePrimitive(PrimitiveType.Cube);
                UnityEngine.Object.Destroy(body.GetComponent<Collider>());
                body.transform.SetParent(car.transform, false);
                body.transform.localScale = new Vector3(2f, 1.8f, 4.4f);
                body.transform.localPosition = Vector3.up * 0.9f;
                body.GetComponent<MeshRenderer>().sharedMaterial =
                    Cp67Util.FlatMaterial(new Color(0.75f, 0.78f, 0.72f), 0.3f, 0.5f);
                var bc = car.AddComponent<BoxCollider>();
                bc.size = new Vector3(2f, 1.8f, 4.4f);
                bc.center = Vector3.up * 0.9f;
            }
            car.name = "SYMETIA_Bukhanka";
            // A root with no collider gets a box fitted to the first child renderer's world
            // bounds, converted into local space. Abs is needed because a rotated transform can
            // turn size components negative.
            if (car.GetComponent<Collider>() == null)
            {
                var rend = car.GetComponentInChildren<Renderer>();
                var bc = car.AddComponent<BoxCollider>();
                if (rend != null)
                {
                    bc.center = car.transform.InverseTransformPoint(rend.bounds.center);
                    bc.size = car.transform.InverseTransformVector(rend.bounds.size);
                    bc.size = new Vector3(Mathf.Abs(bc.size.x), Mathf.Abs(bc.size.y), Mathf.Abs(bc.size.z));
                }
            }
            // The flying-vehicle component is added only if the prefab lacks one.
            if (car.GetComponent<Cp67FlyingVehicle>() == null)
                car.AddComponent<Cp67FlyingVehicle>();

            // visible beacon until the ride is unlocked
            if (!Cp67Achievements.IsUnlocked("ACH_BUKHANKA"))
            {
                var beacon = new GameObject("BukhankaBeacon");
                beacon.transform.SetParent(car.transform, false);
                beacon.transform.localPosition = Vector3.up * 4f;
                var lt = beacon.AddComponent<Light>();
                lt.type = LightType.Point;
                lt.color = new Color(0.4f, 1f, 0.7f);
                lt.range = 12f;
                lt.intensity = 2.2f;
            }
        }

        private static void SpawnLadaPlayerCar(Vector3 home)
        {
            var prefab = Resources.Load<GameObject>("SYMETIA/Prefabs/LadaPlayerCar");
            // The Lada is optional; with no prefab, there is no car and no fallback.
            if (prefab == null) return;
            Vector3 pos = GroundAt(home + new Vector3(10f, 0f, -12f)) + Vector3.up * 0.5f;
            var car = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0f, 180f, 0f));
            car.name = "SYMETIA_Lada67";
            if (car.GetComponent<Cp67CarController>() == null)
                car.AddComponent<Cp67CarController>();
        }

        private static void SpawnAmbientWalkers(Vector3 home, Vector3 doska)
        {
            // Each walker prefab is optional. Anchors cycle by index, so names 0 to 5 go to home,
            // doska, midpoint, home, doska, midpoint. Each walker lands within 15 units of its
            // anchor, snapped to the ground with a random yaw.
            string[] names = { "NPC_male_1", "NPC_male_2", "NPC_male_3", "NPC_female_1", "NPC_female_2", "NPC_female_3" };
            Vector3[] anchors = { home, doska, Vector3.Lerp(home, doska, 0.5f) };
            int spawned = 0;
            for (int i = 0; i < names.Length; i++)
            {
                var prefab = Resources.Load<GameObject>("SYMETIA/Prefabs/" + names[i]);
                if (prefab == null) continue;
                Vector3 anchor = anchors[i % anchors.Length];
                Vector2 r = UnityEngine.Random.insideUnitCircle * 15f;
                Vector3 pos = GroundAt(anchor + new Vector3(r.x, 0f, r.y));
                var w = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
                w.name = "SYMETIA_Walker_" + names[i];
                if (w.GetComponent<Cp67AmbientWalker>() == null)
                    w.AddComponent<Cp67AmbientWalker>();
                spawned++;
            }
            // The count covers only prefabs that loaded.
            if (spawned > 0) Debug.Log("[SYMETIA] Spawned " + spawned + " ambient walkers");
        }
    }
}
