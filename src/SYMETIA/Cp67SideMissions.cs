/*
 * Fills the map with side content around three landmarks passed to Init: a pistol pickup, seven
 * hidden semki pickups, five lore notes, a six-drone base patrol, eight ambient drones and a race
 * start beacon. Progress is kept between sessions in PlayerPrefs keys, inventory contents and an
 * achievement, so finished content is not spawned again. Patrol drone deaths come back through
 * OnEnemyKilled, and the last one spawns a rifle reward. The race runs from the start beacon's
 * trigger through StartRace, then OnCheckpoint for each ring in order, while Update ends it after
 * 67 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace SYMETIA
{
    /// <summary>Боковые задания: пистолет у доски, спрятанные семки, записки-лор,
    /// патруль дронов у базы, фоновые дроны, гонка 67 сек со стартом у дома.</summary>
    public class Cp67SideMissions : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points at the most recently awakened instance.
        /// </summary>
        public static Cp67SideMissions Instance { get; private set; }

        /// <summary>
        /// World positions of the home, doska and warbase landmarks, given by Init and used as
        /// anchors for every spawn point.
        /// </summary>
        Vector3 _home, _doska, _warbase;
        bool _landmarksReady;
        readonly List<Cp67EnemyDrone> _patrolDrones = new List<Cp67EnemyDrone>();
        /// <summary>
        /// Counts patrol drones not yet reported killed, starting at 6, and drives the "3 left"
        /// notice and the reward.
        /// </summary>
        int _patrolAlive;
        readonly List<GameObject> _raceRings = new List<GameObject>();
        /// <summary>
        /// -1 means no race is running; otherwise it is the index in _raceRings of the only ring
        /// the race accepts next.
        /// </summary>
        int _raceNext = -1;
        /// <summary>
        /// Absolute Time.time value at which a running race times out.
        /// </summary>
        float _raceDeadline;
        GameObject _raceStartBeacon;

        void Awake() { Instance = this; }

        /// <summary>
        /// Stores the landmarks and then runs every spawner, since each of them builds its
        /// positions from these fields.
        /// </summary>
        public void Init(Vector3 home, Vector3 doska, Vector3 warbase)
        {
            _home = home; _doska = doska; _warbase = warbase;
            _landmarksReady = true;
            SpawnPistol();
            SpawnSemki();
            SpawnLore();
            SpawnPatrolDrones();
            SpawnAmbientDrones();
            SpawnRaceStart();
        }

        /// <summary>
        /// Casts straight down from probeUp above pos for probeUp + 200 units, on all layers and
        /// ignoring triggers, and returns the first hit. For pos.y = 5 and probeUp 30 the ray runs
        /// from y = 35 to y = -195; if nothing is hit, pos comes back unchanged.
        /// </summary>
        Vector3 GroundAt(Vector3 pos, float probeUp = 30f)
        {
            if (Physics.Raycast(pos + Vector3.up * probeUp, Vector3.down, out RaycastHit h, probeUp + 200f, ~0, QueryTriggerInteraction.Ignore))
                return h.point;
            return pos;
        }

        // ---------------- PISTOL ----------------
        void SpawnPistol()
        {
            // Skipped once the inventory reports the pistol, so it is not spawned a second time.
            if (Cp67Inventory.Instance != null && Cp67Inventory.Instance.hasPistol) return;
            Vector3 p = GroundAt(_doska + new Vector3(1.5f, 0.5f, 1.5f), 3f) + Vector3.up * 0.6f;
            Cp67Pickup.Spawn(Cp67Pickup.Kind.Pistol, p, "", "");
        }

        // ---------------- SEMKI (7 hidden bunches) ----------------
        void SpawnSemki()
        {
            // Bit i set means bunch i was already collected. With mask 5 (bits 0 and 2), spots 0
            // and 2 are skipped and the other five spawn.
            int mask = PlayerPrefs.GetInt("SYMETIA_SEMKI_MASK", 0);
            Vector3[] spots = {
                _home + new Vector3(6f,1f,-4f), _home + new Vector3(-9f, 1f, 7f), _doska + new Vector3(-3f, 1f, 4f),
                _warbase + new Vector3(10f,1f,10f), Vector3.Lerp(_home,_doska,0.5f) + new Vector3(4f,1f,0f),
                Vector3.Lerp(_home,_warbase,0.35f) + new Vector3(-5f,1f,3f), Vector3.Lerp(_doska,_warbase,0.6f) + new Vector3(0f,1f,-6f)
            };
            for (int i = 0; i < spots.Length; i++)
            {
                // Skips bunches whose bit is already set.
                if ((mask & (1 << i)) != 0) continue;
                // The lambda needs its own copy, because every iteration of a for loop shares one
                // variable i.
                int idx = i;
                var pk = Cp67Pickup.Spawn(Cp67Pickup.Kind.Semki, GroundAt(spots[i]) + Vector3.up * 0.5f, "", "");
                pk.onCollected = _ =>
                {
                    // Re-reads the stored mask rather than using the local one, so bits for
                    // bunches picked up since the spawn are kept.
                    int m = PlayerPrefs.GetInt("SYMETIA_SEMKI_MASK", 0) | (1 << idx);
                    PlayerPrefs.SetInt("SYMETIA_SEMKI_MASK", m);
                };
            }
        }

        // ---------------- LORE ----------------
        void SpawnLore()
        {
            var collected = new HashSet<string>();
            if (Cp67Inventory.Instance != null)
                foreach (var l in Cp67Inventory.Instance.loreItems) collected.Add(l.Split('~')[0]);

            (string ru, string en, Vector3 pos)[] loreSpots = {
                ("Кассета: «Как я перегнал буханку через границу секторов»", "Tape: 'How I smuggled a bukhanka across sector borders'", _home + new Vector3(-6f, 1f, -8f)),
                ("Записка: «Шаурма у 67-го перекрёстка — лучшая в городе. Дроны не согласны.»", "Note: 'Shawarma at junction 67 is the best in town. The drones disagree.'", _doska + new Vector3(5f, 1f, -3f)),
                ("Дневник охранника: «Опять эти жигули на парковке базы. Кто их сюда телепортирует?!»", "Guard's diary: 'Those zhiguli on the base parking again. Who keeps teleporting them here?!'", _warbase + new Vector3(-8f, 1f, 6f)),
                ("Стикер: «6-7. Кто понял — тот понял.»", "Sticker: '6-7. IYKYK.'", Vector3.Lerp(_home, _warbase, 0.55f) + new Vector3(3f, 1f, -2f)),
                ("Флаер: «Радио City 67 FM — вся правда о паноптикуме, пока нас не выключили»", "Flyer: 'Radio City 67 FM — the truth about the panopticon, until they shut us down'", Vector3.Lerp(_doska, _home, 0.4f) + new Vector3(-4f, 1f, 5f))
            };
            foreach (var (ru, en, pos) in loreSpots)
            {
                // Notes whose Russian text matches a collected entry are not spawned again.
                if (collected.Contains(ru)) continue;
                Cp67Pickup.Spawn(Cp67Pickup.Kind.Lore, GroundAt(pos) + Vector3.up * 0.55f, ru, en);
            }
        }

        // ---------------- DRONES ----------------
        void SpawnPatrolDrones()
        {
            // Once the patrol mission is marked done, the patrol and its reward never return.
            if (PlayerPrefs.GetInt("SYMETIA_MIS_DRONES_DONE", 0) == 1) return;
            var prefab = Resources.Load<GameObject>("SYMETIA/Prefabs/EnemyDrone");
            _patrolAlive = 0;
            for (int i = 0; i < 6; i++)
            {
                // Six drones placed 60 degrees apart on a circle of radius 18 around the warbase,
                // 7 units above its height with no ground probe. For i = 1 the offset is about (9,
                // 7, 15.6).
                float a = i * 60f * Mathf.Deg2Rad;
                Vector3 p = _warbase + new Vector3(Mathf.Cos(a) * 18f, 7f, Mathf.Sin(a) * 18f);
                var d = MakeDrone(prefab, p, true);
                // Each drone patrols around its own spawn point, not around the base centre.
                d.patrolCenter = p;
                _patrolDrones.Add(d); _patrolAlive++;
            }
        }

        void SpawnAmbientDrones()
        {
            var prefab = Resources.Load<GameObject>("SYMETIA/Prefabs/EnemyDrone");
            Vector3[] anchors = { _home, _doska, Vector3.Lerp(_home, _doska, 0.5f), Vector3.Lerp(_home, _warbase, 0.5f) };
            for (int i = 0; i < 8; i++)
            {
                // i % 4 gives each of the four anchors two drones. Each one lands up to 40 units
                // away on XZ, 8 to 14 units above the ground found there.
                var anchor = anchors[i % anchors.Length];
                Vector2 r = Random.insideUnitCircle * 40f;
                Vector3 p = GroundAt(anchor + new Vector3(r.x, 0f, r.y)) + Vector3.up * Random.Range(8f, 14f);
                MakeDrone(prefab, p, false);
            }
        }

        /// <summary>
        /// When the prefab fails to load, a flattened dark sphere stands in. A SphereCollider is
        /// added only if no collider exists, and the drone component is reused if the prefab has
        /// one. Aggressive drones get 50 health, others 30.
        /// </summary>
        Cp67EnemyDrone MakeDrone(GameObject prefab, Vector3 pos, bool aggressive)
        {
            GameObject go;
            if (prefab != null) go = Instantiate(prefab, pos, Quaternion.identity);
            else
            {
                go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                go.transform.position = pos;
                go.transform.localScale = new Vector3(0.9f, 0.35f, 0.9f);
                go.GetComponent<MeshRenderer>().sharedMaterial = Cp67Util.FlatMaterial(new Color(0.15f, 0.16f, 0.18f), 0.8f, 0.6f);
            }
            go.name = "SYMETIA_Drone";
            if (go.GetComponent<Collider>() == null) go.AddComponent<SphereCollider>().radius = 0.6f;
            var d = go.GetComponent<Cp67EnemyDrone>();
            if (d == null) d = go.AddComponent<Cp67EnemyDrone>();
            d.aggressive = aggressive; d.maxHealth = d.health = aggressive ? 50f : 30f;
            return d;
        }

        /// <summary>
        /// Only kills of drones in the patrol list count. The notice appears exactly when the count
        /// reaches 3. The stored flag lets the rifle reward be spawned just once.
        /// </summary>
        public void OnEnemyKilled(Cp67EnemyBase enemy)
        {
            var d = enemy as Cp67EnemyDrone;
            if (d != null && _patrolDrones.Contains(d))
            {
                _patrolAlive--;
                if (_patrolAlive == 3) Cp67Hud.Notify(Symetia.T("Осталось 3 дрона-патрульных у базы!", "3 patrol drones left at the base!"), 4f);
                if (_patrolAlive <= 0 && PlayerPrefs.GetInt("SYMETIA_MIS_DRONES_DONE", 0) == 0)
                {
                    PlayerPrefs.SetInt("SYMETIA_MIS_DRONES_DONE", 1);
                    Cp67Hud.Notify(Symetia.T("Патруль базы уничтожен! Награда ждёт у ворот базы.", "Base patrol destroyed! A reward awaits at the base gate."), 6f);
                    Cp67Pickup.Spawn(Cp67Pickup.Kind.Rifle, GroundAt(_warbase + new Vector3(6f, 1f, 0f)) + Vector3.up * 0.6f, "", "");
                }
            }
        }

        // ---------------- RACE 67 ----------------
        void SpawnRaceStart()
        {
            // No start beacon once the race achievement is unlocked.
            if (Cp67Achievements.IsUnlocked("ACH_RACE")) return;
            Vector3 p = GroundAt(_home + new Vector3(12f, 1f, 8f));
            _raceStartBeacon = MakeBeacon(p, new Color(1f, 0.8f, 0.2f));
            var col = _raceStartBeacon.AddComponent<SphereCollider>();
            col.isTrigger = true; col.radius = 3f;
            // The starter calls StartRace when the player or a car enters the 3-unit trigger.
            _raceStartBeacon.AddComponent<Cp67RaceStarter>().missions = this;
        }

        /// <summary>
        /// Uses the longest PathCreator path in the scene as the track. Calling it again discards
        /// any earlier rings and restarts the 67-second timer.
        /// </summary>
        public void StartRace()
        {
            var paths = FindObjectsOfType<PathCreation.PathCreator>();
            PathCreation.PathCreator best = null; float bestLen = 0f;
            foreach (var pc in paths)
                if (pc.path != null && pc.path.length > bestLen) { bestLen = pc.path.length; best = pc; }
            if (best == null) { Cp67Hud.Notify(Symetia.T("Трасса не найдена...", "Track not found..."), 4f); return; }

            foreach (var r in _raceRings) if (r) Destroy(r);
            _raceRings.Clear();

            int n = 8;
            for (int i = 1; i <= n; i++)
            {
                // Rings sit at i/9 of the track length, so the two ends are kept clear. For a
                // 900-unit track they are at 100, 200, ... 800.
                float dist = bestLen * i / (n + 1);
                Vector3 p = best.path.GetPointAtDistance(dist) + Vector3.up * 1.5f;
                var ring = MakeBeacon(p, new Color(0.2f, 0.95f, 1f));
                ring.name = "SYMETIA_RaceRing_" + i;
                var col = ring.AddComponent<SphereCollider>();
                col.isTrigger = true; col.radius = 6f;
                int idx = i - 1;
                var cp = ring.AddComponent<Cp67RaceCheckpoint>();
                cp.missions = this; cp.index = idx;
                // Only the first ring starts active. OnCheckpoint turns on each later ring after
                // the one before it is hit.
                ring.SetActive(idx == 0);
                _raceRings.Add(ring);
            }
            _raceNext = 0;
            _raceDeadline = Time.time + 67f;
            Cp67Hud.Notify(Symetia.T("ГОНКА 67! Собери все маяки за 67 секунд! Первый маяк отмечен голубым светом.", "RACE 67! Hit every beacon in 67 seconds! First beacon glows cyan."), 6f);
        }

        public void OnCheckpoint(int index)
        {
            // Out-of-order hits are ignored. When no race runs, _raceNext is -1 and matches no
            // ring index.
            if (index != _raceNext) return;
            _raceRings[index].SetActive(false);
            _raceNext++;
            if (_raceNext >= _raceRings.Count)
            {
                _raceNext = -1;
                Cp67Achievements.Unlock("ACH_RACE");
                Cp67Hud.Notify(Symetia.T("Гонка пройдена! Ты — легенда дворов City 67!", "Race complete! You're a City 67 backstreet legend!"), 6f);
                if (_raceStartBeacon) Destroy(_raceStartBeacon);
            }
            else
            {
                _raceRings[_raceNext].SetActive(true);
                float left = Mathf.Max(0f, _raceDeadline - Time.time);
                // After the increment, _raceNext equals the number of rings cleared, so the first
                // hit reads "1/8".
                Cp67Hud.Notify(string.Format(Symetia.T("Маяк {0}/{1}! Осталось {2:0} сек", "Beacon {0}/{1}! {2:0} sec left"), _raceNext, _raceRings.Count, left), 2f);
            }
        }

        void Update()
        {
            // On timeout all rings are destroyed but the start beacon stays, so the race can be
            // started again.
            if (_raceNext >= 0 && Time.time > _raceDeadline)
            {
                _raceNext = -1;
                foreach (var r in _raceRings) if (r) Destroy(r);
                _raceRings.Clear();
                Cp67Hud.Notify(Symetia.T("Время вышло! Возвращайся к жёлтому маяку и попробуй ещё раз.", "Time's up! Return to the yellow beacon and try again."), 5f);
            }
        }

        /// <summary>
        /// Builds an empty root holding a point light, with a collider-free cylinder child. The
        /// Unity cylinder is 2 units tall, so a Y scale of 9 with a local offset of 9 makes an
        /// 18-unit column whose base rests on pos.
        /// </summary>
        GameObject MakeBeacon(Vector3 pos, Color c)
        {
            var go = new GameObject("SYMETIA_Beacon");
            go.transform.position = pos;
            var column = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            Destroy(column.GetComponent<Collider>());
            column.transform.SetParent(go.transform, false);
            column.transform.localScale = new Vector3(0.6f, 9f, 0.6f);
            column.transform.localPosition = Vector3.up * 9f;
            var mat = Cp67Util.EmissiveMaterial(c);
            // Alpha 0.45 only shows because MakeTransparent switches the material to alpha
            // blending.
            var tint = mat.color; tint.a = 0.45f; mat.color = tint;
            MakeTransparent(mat);
            column.GetComponent<MeshRenderer>().sharedMaterial = mat;
            var light = go.AddComponent<Light>();
            light.type = LightType.Point; light.color = c; light.range = 8f; light.intensity = 2f;
            return go;
        }

        /// <summary>
        /// Sets the material for alpha blending (source alpha over one-minus-source-alpha) with
        /// depth writes off, and moves it to render queue 3000 so it draws after opaque geometry.
        /// </summary>
        static void MakeTransparent(Material m)
        {
            m.SetFloat("_Mode", 3f);
            m.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            m.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            m.SetInt("_ZWrite", 0);
            m.EnableKeyword("_ALPHABLEND_ON");
            m.renderQueue = 3000;
        }
    }

    public class Cp67RaceStarter : MonoBehaviour
    {
        public Cp67SideMissions missions;
        float _cooldown;
        void OnTriggerEnter(Collider other)
        {
            if (Time.time < _cooldown) return;
            bool isPlayer = other.GetComponentInParent<EvolveGames.PlayerController>() != null;
            bool isInCar = other.GetComponentInParent<Cp67CarController>() != null;
            if (!isPlayer && !isInCar) return;
            // Further entries within 5 seconds are ignored, so re-entering the trigger does not
            // rebuild the rings right away.
            _cooldown = Time.time + 5f;
            missions.StartRace();
        }
    }

    public class Cp67RaceCheckpoint : MonoBehaviour
    {
        public Cp67SideMissions missions;
        public int index;
        void OnTriggerEnter(Collider other)
        {
            // Unlike the starter, checkpoints also accept a flying vehicle.
            bool ok = other.GetComponentInParent<EvolveGames.PlayerController>() != null
                   || other.GetComponentInParent<Cp67CarController>() != null
                   || other.GetComponentInParent<Cp67FlyingVehicle>() != null;
            if (ok) missions.OnCheckpoint(index);
        }
    }
}
