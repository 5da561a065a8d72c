/*
 * Streams ambient traffic around a moving focus point. The manager loads car body, wheel and
 * pedestrian prefabs from Resources, splits the setup's paths into road and walk lists, and builds
 * the configured number of cars and pedestrians, each assembled at runtime with its own collider
 * and kinematic Rigidbody. Each car and pedestrian moves itself along a PathCreator path every
 * frame, slows to a stop when a cast ahead finds something to yield to, and asks the manager for a
 * new spawn point after straying past RecycleDistance from FocusPoint or after being knocked down.
 * The manager rescans once a second for a driven Cp67CarController so the focus can follow a
 * driven vehicle when the player object is inactive, and it toggles every spawned object when the
 * traffic setting changes.
 */
using System.Collections.Generic;
using EvolveGames;
using PathCreation;
using UnityEngine;

namespace SYMETIA
{
    // Трафик: колёсные машины на road-путях и пешеходы на walk-путях вокруг игрока.
    // Прототипы загружаются из Resources/SYMETIA/TrafficBodies и Resources/SYMETIA/Peds.
    public class Cp67TrafficManager : MonoBehaviour
    {
        // Реплики сбитых пешеходов
        private static readonly string[] QuipsRu = new string[]
        {
            "Ай! Мои семки!", "За что, детектив?!", "Паноптикум всё видел!",
            "У меня страховка от дронов, а не от жигулей!", "6-7... всё как в меме...",
            "Шаурма теперь остынет...", "Я запомнил твой номер!",
            "Кибер-скорая уже едет?", "Моя бабушка на буханке водит лучше!", "Дроны, заберите его!"
        };
        /// <summary>
        /// Index-matched to QuipsRu: RandomQuip uses one index for both arrays, so both must keep
        /// the same order and count (ten each).
        /// </summary>
        private static readonly string[] QuipsEn = new string[]
        {
            "Ow! My semki!", "What was that for, detective?!", "The Panopticon saw everything!",
            "I'm insured against drones, not zhigulis!", "6-7... just like the meme...",
            "My shawarma's getting cold...", "I memorized your plate!",
            "Is the cyber-ambulance coming?", "My grandma drives her bukhanka better!", "Drones, take him away!"
        };
        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so i is 0..9 here; the Russian
        /// and English lines at that same index both go to Symetia.T.
        /// </summary>
        public static string RandomQuip()
        {
            int i = Random.Range(0, QuipsRu.Length);
            return Symetia.T(QuipsRu[i], QuipsEn[i]);
        }

        /// <summary>
        /// Scene-assigned config; Start reads its paths, targetCars and targetPeds, and CreatePed
        /// copies its animator controllers, so it must be set before Start runs.
        /// </summary>
        public Cp67TrafficSetup setup;

        /// <summary>
        /// Every car and pedestrian created in Start; they are reused through Recycle and
        /// AssignPath rather than destroyed, so these lists are what the settings toggle walks.
        /// </summary>
        private readonly List<Cp67TrafficCar> _cars = new List<Cp67TrafficCar>();
        private readonly List<Cp67TrafficPed> _peds = new List<Cp67TrafficPed>();
        /// <summary>
        /// Filled in Start from setup.paths: entries with npc set go to _walkPaths, the rest here;
        /// entries with a null path are skipped.
        /// </summary>
        private readonly List<Cp67TrafficSetup.PathEntry> _roadPaths = new List<Cp67TrafficSetup.PathEntry>();
        private readonly List<Cp67TrafficSetup.PathEntry> _walkPaths = new List<Cp67TrafficSetup.PathEntry>();
        private GameObject[] _bodyPrefabs;
        private GameObject _wheelPrefab;       // "wheel" — катится отдельно
        private GameObject[] _pedPrefabs;
        private Transform _player;
        private AudioClip _hornClip;

        /// <summary>
        /// Starts true because freshly created objects are active, so if the setting is already
        /// off, the first Update deactivates everything once.
        /// </summary>
        private bool _lastTrafficEnabled = true;

        // Стримим трафик вокруг фокуса: машины/пешеходы дальше 170 м
        // заново появляются за 45–140 м по пути.
        public const float RecycleDistance = 170f;
        /// <summary>
        /// Also used as the horn's maxDistance in CreateCar.
        /// </summary>
        public const float SpawnMin = 45f;  // не ближе — чтобы не спавнились в кадре
        public const float SpawnMax = 140f; // не дальше

        // Фокус стрима трафика: активный игрок, иначе управляемое авто.
        private Cp67CarController[] _allVehicles;
        private Transform _activeVehicle;
        private float _nextVehicleScan;
        /// <summary>
        /// While the player object is active its position wins; otherwise the last driven vehicle
        /// found by Update, then the inactive player's position, and Vector3.zero only when no
        /// player was found.
        /// </summary>
        public Vector3 FocusPoint
        {
            get
            {
                if (_player != null && _player.gameObject.activeInHierarchy) return _player.position;
                if (_activeVehicle != null) return _activeVehicle.position;
                return _player != null ? _player.position : Vector3.zero;
            }
        }
        /// <summary>
        /// Runs the vehicle scan and the traffic toggle; neither depends on the other.
        /// </summary>
        private void Update()
        {
            // Раз в секунду ищем авто, которым сейчас управляют.
            if (Time.time > _nextVehicleScan)
            {
                // Vehicles found once stay cached; FindObjectsOfType only repeats while the cached
                // array is null or empty.
                _nextVehicleScan = Time.time + 1f;
                if (_allVehicles == null || _allVehicles.Length == 0)
                    _allVehicles = FindObjectsOfType<Cp67CarController>();
                // Cleared every scan so the focus falls back once nobody drives; the first
                // controller reporting IsDriving wins.
                _activeVehicle = null;
                foreach (var c in _allVehicles)
                    if (c != null && c.IsDriving) { _activeVehicle = c.transform; break; }
            }

            // Тумблер трафика в настройках: применяем только на переходе.
            bool on = traffic_option.traffic != 0;
            // Comparing with the last state means SetActive runs once per change, not every frame;
            // deactivated cars and pedestrians also skip their own Update, so they neither move
            // nor recycle while off.
            if (on != _lastTrafficEnabled)
            {
                _lastTrafficEnabled = on;
                foreach (var c in _cars) if (c != null) c.gameObject.SetActive(on);
                foreach (var p in _peds) if (p != null) p.gameObject.SetActive(on);
            }
        }

        /// <summary>
        /// Prefabs and player are loaded once; cars and pedestrians are then created at random
        /// fractions of weighted paths, independent of where the player stands.
        /// </summary>
        private void Start()
        {
            // Прототипы: SYMETIA/TrafficBodies — корпуса машин; колёса как отдельный префаб.
            var bodies = new List<GameObject>(Resources.LoadAll<GameObject>("SYMETIA/TrafficBodies"));
            // List.Find returns the first match or null, and only that one asset is removed, so
            // the wheel never becomes a car body; any other name containing "wheel" stays in the
            // body list.
            _wheelPrefab = bodies.Find(b => b.name.Contains("wheel"));
            if (_wheelPrefab != null) bodies.Remove(_wheelPrefab);
            _bodyPrefabs = bodies.ToArray();
            _pedPrefabs = Resources.LoadAll<GameObject>("SYMETIA/Peds");
            _hornClip = Resources.Load<AudioClip>("SYMETIA/SFX/car_horn");
            // If no player is found, FocusPoint depends on a driven vehicle or returns
            // Vector3.zero.
            GameObject player = Symetia.FindPlayer();
            if (player != null) _player = player.transform;

            foreach (var e in setup.paths)
            {
                if (e.path == null) continue;
                (e.npc ? _walkPaths : _roadPaths).Add(e);
            }
            // Creation needs at least one road path and one body prefab; a targetCars of zero or
            // less creates no cars, and the same holds for pedestrians below.
            if (_roadPaths.Count > 0 && _bodyPrefabs.Length > 0)
                for (int i = 0; i < setup.targetCars; i++) _cars.Add(CreateCar(i));
            if (_walkPaths.Count > 0 && _pedPrefabs.Length > 0)
                for (int i = 0; i < setup.targetPeds; i++) _peds.Add(CreatePed(i));
            Debug.Log("[SYMETIA] Traffic: " + _cars.Count + " cars on " + _roadPaths.Count
                      + " roads, " + _peds.Count + " peds on " + _walkPaths.Count + " walkways");
        }

        /// <summary>
        /// Builds a car as an empty root under the manager: a random body, four wheels placed from
        /// the body's measured size, one root BoxCollider replacing the body's own colliders, a
        /// kinematic 1100 kg Rigidbody, a 3D horn source and the Cp67TrafficCar driver.
        /// </summary>
        private Cp67TrafficCar CreateCar(int index)
        {
            var entry = PickPath(_roadPaths, index);
            var root = new GameObject("SYMETIA_Car_" + index);
            root.transform.SetParent(transform, false);
            var body = Instantiate(_bodyPrefabs[Random.Range(0, _bodyPrefabs.Length)], root.transform);
            body.transform.localPosition = Vector3.zero;
            // Мерим bounds корпуса ДО расстановки колёс (колёса на 0.33).
            Renderer[] rends = body.GetComponentsInChildren<Renderer>();
            // Merges the world-space bounds of every renderer in the body while it still sits at
            // the root origin; the prefab needs at least one Renderer.
            var b = rends[0].bounds;
            foreach (var rr in rends) b.Encapsulate(rr.bounds);
            Vector3 size = b.size;
            if (_wheelPrefab != null)
            {
                float wr = 0.33f;
                // Wheel spots are fractions of the body size; for a body 1.8 m wide and 4.4 m long
                // the wheels land at x ±0.756, front z 1.364 and rear z −1.452.
                var spots = new[]
                {
                    new Vector3(-size.x * 0.42f, wr, size.z * 0.31f),
                    new Vector3(size.x * 0.42f, wr, size.z * 0.31f),
                    new Vector3(-size.x * 0.42f, wr, -size.z * 0.33f),
                    new Vector3(size.x * 0.42f, wr, -size.z * 0.33f)
                };
                foreach (var s in spots)
                {
                    GameObject w = Instantiate(_wheelPrefab, root.transform);
                    w.name = "wheel";
                    // Each spot's y equals wr, so subtracting wr puts every wheel at y 0, the
                    // root's level.
                    w.transform.localPosition = s - Vector3.up * wr; // центр оси, касается земли
                    // Only the root box should collide; Destroy removes these at the end of the
                    // frame.
                    foreach (var c in w.GetComponentsInChildren<Collider>()) Destroy(c);
                }
            }
            body.transform.localPosition = Vector3.up * 0.25f; // корпус — выше колёс, без «врастания»
            foreach (var c in body.GetComponentsInChildren<Collider>()) Destroy(c);
            // The box covers 95% of the body's width and length and its full height, centred at
            // half height plus 0.2 m; a 1.5 m tall body gives a centre at y 0.95.
            var box = root.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, size.y / 2f + 0.2f, 0f);
            box.size = new Vector3(size.x * 0.95f, size.y, size.z * 0.95f);
            var rb = root.AddComponent<Rigidbody>();
            rb.mass = 1100f;
            rb.isKinematic = true;       // управляется скриптом по пути, реагирует на толчок
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            var horn = root.AddComponent<AudioSource>();
            horn.clip = _hornClip;
            horn.playOnAwake = false;
            horn.spatialBlend = 1f;
            horn.maxDistance = SpawnMin; // гудит вблизи — слышно, когда приближаешься; к 45 м тух
            horn.rolloffMode = AudioRolloffMode.Linear;
            // Awake of Cp67TrafficCar runs inside AddComponent on an active root, so _rb and _horn
            // are already cached when AssignPath runs below.
            var car = root.AddComponent<Cp67TrafficCar>();
            car.manager = this;
            // Length of the merged body bounds along z; SenseObstacle starts its cast half this
            // distance ahead of the root.
            car.bodyLength = size.z;
            car.AssignPath(entry, Random.value);
            return car;
        }

        /// <summary>
        /// Builds a pedestrian root with a random model, a capsule collider, a kinematic Rigidbody
        /// and the Cp67TrafficPed driver, then places it at a random fraction of a weighted walk
        /// path.
        /// </summary>
        private Cp67TrafficPed CreatePed(int index)
        {
            var entry = PickPath(_walkPaths, index);
            var root = new GameObject("SYMETIA_Ped_" + index);
            root.transform.SetParent(transform, false);
            GameObject prefab = _pedPrefabs[Random.Range(0, _pedPrefabs.Length)];
            GameObject model = Instantiate(prefab, root.transform);
            model.transform.localPosition = Vector3.zero;
            // A 1.8 m capsule centred at 0.9 m has its base at the root, which Place puts on the
            // path point.
            var cap = root.AddComponent<CapsuleCollider>();
            cap.height = 1.8f;
            cap.center = Vector3.up * 0.9f;
            cap.radius = 0.3f;
            var rb = root.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            var ped = root.AddComponent<Cp67TrafficPed>();
            ped.manager = this;
            // Kept so AssignPath can instantiate a fresh model after a ragdoll body has been
            // detached.
            ped.visualPrefab = prefab;
            ped.walkController = setup.walkController;
            ped.idleController = setup.idleController;
            ped.deadController = setup.deadController;
            ped.AssignPath(entry, Random.value);
            return ped;
        }

        // Путь по весу oldCount: длинные пути выбираются чаще коротких,
        // чтобы трафик не кучковался в одном месте.
        private Cp67TrafficSetup.PathEntry PickPath(List<Cp67TrafficSetup.PathEntry> list, int seed)
        {
            int total = 0;
            foreach (var e in list) total += Mathf.Max(1, e.oldCount);
            int n = (seed * 7919 + Random.Range(0, total)) % total;
            foreach (var e in list)
            {
                n -= Mathf.Max(1, e.oldCount);
                if (n < 0) return e;
            }
            return list[0];
        }

        // Ищет на пути точку на расстоянии SpawnMin..SpawnMax от фокуса (до 6 попыток).
        // Не нашлось — случайная точка на пути.
        public bool TryFindSpawnDistance(PathCreator path, out float dist)
        {
            Vector3 focus = FocusPoint;
            float len = path.path.length;
            for (int attempt = 0; attempt < 6; attempt++)
            {
                float d = Random.value * len;
                float mag = (path.path.GetPointAtDistance(d, EndOfPathInstruction.Loop) - focus).magnitude;
                if (mag > SpawnMin && mag < SpawnMax)
                {
                    dist = d;
                    return true;
                }
            }
            dist = Random.value * len;
            return false;
        }

        /// <summary>
        /// Both assume a non-empty list; cars and pedestrians only exist when their list had
        /// entries in Start.
        /// </summary>
        public Cp67TrafficSetup.PathEntry RandomRoad() { return _roadPaths[Random.Range(0, _roadPaths.Count)]; }
        public Cp67TrafficSetup.PathEntry RandomWalk() { return _walkPaths[Random.Range(0, _walkPaths.Count)]; }
    }

    // Колёсная машина на road-пути: едет по PathCreator-у и тормозит перед препятствиями.
    public class Cp67TrafficCar : MonoBehaviour
    {
        public Cp67TrafficManager manager;
        /// <summary>
        /// CreateCar overwrites this with the measured body length.
        /// </summary>
        public float bodyLength = 4.5f;

        private PathCreator _path;
        private float _distance;
        private float _speed;
        /// <summary>
        /// Divisor applied to every cruise speed; AssignPath clamps it to at least 0.5, so cruise
        /// is at most double the nominal value.
        /// </summary>
        private float _speedKoef = 1.5f;
        private float _cruise = 8f;
        private float _defaultCruise = 8f;
        private bool _crashed;
        private float _respawnAt;
        /// <summary>
        /// A value of −1 means not currently waiting; otherwise it holds the Time.time when waiting
        /// began, and _blockedByCarSince works the same way.
        /// </summary>
        private float _blockedSince = -1f;
        private float _blockedByCarSince = -1f;
        /// <summary>
        /// Until this Time.time, other traffic cars are not counted as obstacles.
        /// </summary>
        private float _ignoreCarsUntil = -1f;
        private Rigidbody _rb;
        private AudioSource _horn;
        private Transform[] _wheels;
        /// <summary>
        /// Static buffer shared by all cars; SenseObstacle reads it right after filling it, and
        /// hits beyond 16 are dropped.
        /// </summary>
        private static readonly RaycastHit[] _hitBuf = new RaycastHit[16];
        private float _boostMult = 1f;
        private float _boostUntil = -1f;
        /// <summary>
        /// Spreads the recycle distance check so cars test on different frames of the 31-frame
        /// cycle.
        /// </summary>
        private int _tickOffset;
        /// <summary>
        /// Speed change rates in m/s per second: accelerating to target and braking when blocked or
        /// boosted to zero.
        /// </summary>
        private const float Accel = 5f;
        private const float Brake = 12f;

        // Временный множитель скорости; действует до Time.time + duration.
        public void SetBoost(float mult, float duration)
        {
            _boostMult = mult;
            _boostUntil = Time.time + duration;
        }
        /// <summary>
        /// Reset at the start of every SenseObstacle; only then set by the player, the player's car
        /// or a flying vehicle.
        /// </summary>
        private bool _blockedByPlayer; // объект впереди — игрок/авто (его нужно гудеть)

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _horn = GetComponent<AudioSource>();
            // GetInstanceID can be negative; Abs keeps the remainder in 0..30.
            _tickOffset = Mathf.Abs(GetInstanceID()) % 31;
        }

        /// <summary>
        /// Collects only direct children named "wheel", which are the wheels CreateCar added; parts
        /// nested inside the body are not direct children. Start runs before the first Update, so
        /// _wheels is ready when the wheel loop uses it.
        /// </summary>
        private void Start()
        {
            var ws = new List<Transform>();
            foreach (Transform ch in transform)
                if (ch.name == "wheel") ws.Add(ch);
            _wheels = ws.ToArray();
        }

        /// <summary>
        /// Resets speed, crash state and kinematic mode so a crashed car returns to script control;
        /// any speed-zone cruise is replaced by the default. Example: speedKoef 1.5 gives cruise 15
        /// / 1.5 = 10 m/s and a starting speed of 5.
        /// </summary>
        public void AssignPath(Cp67TrafficSetup.PathEntry entry, float t01)
        {
            _path = entry.path;
            _speedKoef = Mathf.Max(0.5f, entry.speedKoef);
            _defaultCruise = _cruise = 15f / Mathf.Max(0.5f, _speedKoef);
            // The distance grows without limit afterwards; Place wraps it with Loop.
            _distance = t01 * _path.path.length;
            _speed = _cruise * 0.5f;
            _crashed = false;
            if (_rb != null) _rb.isKinematic = true;
            Place();
        }

        /// <summary>
        /// Loop wraps distances past the path length, so a car circles closed or open paths without
        /// resetting _distance; rotation follows the path fully, including pitch.
        /// </summary>
        private void Place()
        {
            transform.position = _path.path.GetPointAtDistance(_distance, EndOfPathInstruction.Loop);
            transform.rotation = _path.path.GetRotationAtDistance(_distance, EndOfPathInstruction.Loop);
        }

        private void Update()
        {
            if (_path == null) return;

            // A crashed car is left to physics; after nine seconds Recycle(true) moves it to a
            // random road.
            if (_crashed)
            {
                if (Time.time > _respawnAt) Recycle(true);
                return;
            }

            bool blocked = SenseObstacle();
            float boost = Time.time < _boostUntil ? _boostMult : 1f;
            float target = blocked ? 0f : _cruise * boost;
            if (boost == 0f) target = 0f;
            // Braking is more than twice as fast as accelerating: from 0 to a 10 m/s cruise takes
            // 2 s, while stopping from 10 m/s takes about 0.83 s.
            _speed = Mathf.MoveTowards(_speed, target, ((blocked || boost == 0f) ? Brake : Accel) * Time.deltaTime);
            if (_speed > 0.01f)
            {
                _distance += _speed * Time.deltaTime;
                Place();
                // колёса катятся локально вокруг своей оси X.
                float rot = _speed * 55f * Time.deltaTime;
                foreach (var w in _wheels)
                    w.Rotate(rot, 0f, 0f);
            }
            // The horn sounds only for the player or a player vehicle, after 1.5 s of continuous
            // blocking, and is not restarted while already playing.
            if (blocked && _blockedByPlayer)
            {
                if (_blockedSince < 0f) _blockedSince = Time.time;
                else if (Time.time - _blockedSince > 1.5f && _horn != null && !_horn.isPlaying) _horn.Play();
            }
            else _blockedSince = -1f;

            if ((Time.frameCount + _tickOffset) % 31 == 0 && (transform.position - manager.FocusPoint).magnitude > Cp67TrafficManager.RecycleDistance)
                Recycle(false);
        }

        // Препятствие впереди — BoxCast по ходу движения, длина растёт со скоростью.
        private bool SenseObstacle()
        {
            _blockedByPlayer = false;
            bool ignoring = Time.time < _ignoreCarsUntil;
            // Starts 0.7 m up at the front edge of the body so the cast does not begin inside the
            // car's own box.
            Vector3 from = transform.position + Vector3.up * 0.7f + transform.forward * (bodyLength * 0.5f);
            // Lerp clamps its fraction, so the look-ahead is 4 m when stopped and 18 m at 24 m/s
            // or more; at 10 m/s it is about 9.8 m.
            float dist = Mathf.Lerp(4f, 18f, _speed / 24f);
            // A 1.9 m wide box on all layers; triggers are included so that stop-zone and
            // player-trigger colliders register. Hits are not sorted, so every one is checked.
            int n = Physics.BoxCastNonAlloc(from, new Vector3(0.95f, 0.55f, 0.4f), transform.forward,
                _hitBuf, transform.rotation, dist, ~0, QueryTriggerInteraction.Collide);
            bool carHit = false, stop = false;
            for (int i = 0; i < n; i++)
            {
                Collider c = _hitBuf[i].collider;
                // Skips the car's own root box and wheels.
                if (c == null || c.transform.IsChildOf(transform)) continue;
                // Checks run in order and the first matching test decides each collider; tags come
                // first, then component lookups up the hierarchy.
                string tag = c.tag;
                if (tag == "car_stop") { stop = true; continue; } // стоп-зона перекрёстка
                if (tag == "Player" || tag == "car_trigger_player") { _blockedByPlayer = true; stop = true; continue; }
                if (c.GetComponentInParent<Cp67TrafficPed>() != null) { stop = true; continue; }
                // Другие машины трафика не учитываются, пока открыто окно игнорирования.
                if (c.GetComponentInParent<Cp67TrafficCar>() != null)
                { if (!ignoring) { carHit = true; stop = true; } continue; }
                if (c.GetComponentInParent<EvolveGames.PlayerController>() != null) { _blockedByPlayer = true; stop = true; continue; }
                if (c.GetComponentInParent<Cp67CarController>() != null) { _blockedByPlayer = true; stop = true; continue; }
                if (c.GetComponentInParent<Cp67FlyingVehicle>() != null) { _blockedByPlayer = true; stop = true; }
            }
            // Breaks standoffs between traffic cars: only when other cars, not the player, block
            // and this car is nearly stopped. After more than 4 s it ignores cars for 2.5 s; any
            // frame that fails these conditions resets the wait.
            if (carHit && !_blockedByPlayer && _speed < 0.2f)
            {
                // Стоит перед другой машиной трафика больше 4 с — 2.5 с игнорируем машины,
                // чтобы разъехаться.
                if (_blockedByCarSince < 0f) _blockedByCarSince = Time.time;
                else if (Time.time - _blockedByCarSince > 4f) { _ignoreCarsUntil = Time.time + 2.5f; _blockedByCarSince = -1f; }
            }
            else _blockedByCarSince = -1f;
            return stop;
        }

        /// <summary>
        /// Speed-zone triggers set cruise as the zone value divided by speedKoef; Speed_25 with
        /// speedKoef 1.5 gives about 16.7 m/s. The value holds until another zone or AssignPath
        /// replaces it.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            switch (other.tag)
            {
                case "Speed_5": _cruise = 5f / _speedKoef; break;
                case "Speed_10": _cruise = 10f / _speedKoef; break;
                case "Speed_15": _cruise = 15f / _speedKoef; break;
                case "Speed_25": _cruise = 25f / _speedKoef; break;
                case "Speed_35": _cruise = 35f / _speedKoef; break;
            }
        }

        /// <summary>
        /// Only a Rigidbody moving faster than 5 m/s that belongs to a player car or flying vehicle
        /// knocks the car over. The impulse is the other body's velocity times 130 plus 900 upward;
        /// on 1100 kg a 10 m/s hit adds about 1.18 m/s along the hit and 0.82 m/s up.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (_crashed) return;
            Rigidbody otherRb = collision.rigidbody;
            if (otherRb == null || otherRb.velocity.magnitude <= 5f) return;
            // Отбрасывают машину только авто игрока и летающий транспорт
            if (collision.collider.GetComponentInParent<Cp67CarController>() == null
                && collision.collider.GetComponentInParent<Cp67FlyingVehicle>() == null)
                return;
            _crashed = true;
            _respawnAt = Time.time + 9f;
            _rb.isKinematic = false;
            _rb.AddForce(otherRb.velocity * 130f + Vector3.up * 900f, ForceMode.Impulse);
            // Loaded from Resources on each crash and played as a one-shot at the car's position.
            var clip = Resources.Load<AudioClip>("SYMETIA/SFX/car_crash_2");
            if (clip != null) AudioSource.PlayClipAtPoint(clip, transform.position, 0.8f);
        }

        /// <summary>
        /// With newPath false it first tries to move the car within the spawn ring on its current
        /// path, keeping its cruise; otherwise, or after a crash, it takes a random road. The
        /// distance from TryFindSpawnDistance is used even when the ring was missed, and the cruise
        /// returns to the default before AssignPath.
        /// </summary>
        private void Recycle(bool newPath)
        {
            Cp67TrafficSetup.PathEntry entry = newPath ? manager.RandomRoad() : null;
            if (entry == null)
            {
                // Сначала пробуем переставить машину на текущем пути ближе к фокусу.
                float bestOnPath;
                if (_path != null && manager.TryFindSpawnDistance(_path, out bestOnPath))
                {
                    _distance = bestOnPath;
                    _speed = _cruise * 0.5f;
                    Place();
                    return;
                }
                entry = manager.RandomRoad();
            }
            float best;
            manager.TryFindSpawnDistance(entry.path, out best);
            _cruise = _defaultCruise;
            AssignPath(entry, best / entry.path.path.length);
        }
    }

    // Пешеход на walk-пути, капсула как коллайдер; останавливается перед препятствиями.
    // Сбит машиной — ragdoll (Cp67Ragdoll) или анимация смерти, через 10 с появляется снова.
    public class Cp67TrafficPed : MonoBehaviour
    {
        public Cp67TrafficManager manager;
        public GameObject visualPrefab;
        public RuntimeAnimatorController walkController;
        public RuntimeAnimatorController idleController;
        public RuntimeAnimatorController deadController;

        private PathCreator _path;
        private float _distance;
        private float _speed;
        private float _walkSpeed;
        private bool _dead;
        private float _respawnAt;
        private Animator _anim;
        /// <summary>
        /// −1 forces the first SetAnim call to apply its controller.
        /// </summary>
        private int _animState = -1;
        /// <summary>
        /// Pedestrians check the recycle distance every 37th frame at a per-instance offset.
        /// </summary>
        private int _tickOffset;
        private static readonly RaycastHit[] _pedHitBuf = new RaycastHit[12];
        private GameObject _ragdollCorpse;

        /// <summary>
        /// CreatePed calls AssignPath right after AddComponent, before Start runs, so that first
        /// SetAnim looks up the Animator itself.
        /// </summary>
        private void Start()
        {
            _anim = GetComponentInChildren<Animator>();
            // Лёгкий сдвиг медленных проверок стрима, как у машин
            _tickOffset = Mathf.Abs(GetInstanceID()) % 37;
        }

        /// <summary>
        /// Picks a walk speed between 1.2 and 1.8 m/s, rebuilds the model if the previous one left
        /// as a ragdoll, re-enables the capsule disabled on death and clears the dead flag.
        /// </summary>
        public void AssignPath(Cp67TrafficSetup.PathEntry entry, float t01)
        {
            _path = entry.path;
            _walkSpeed = UnityEngine.Random.Range(1.2f, 1.8f);
            _distance = t01 * _path.path.length;
            _dead = false;
            // Визуала нет (тело ушло ragdoll-ом) — создаём заново.
            if (transform.childCount == 0 && visualPrefab != null)
            {
                var model = Instantiate(visualPrefab, transform);
                model.transform.localPosition = Vector3.zero;
                // The new model carries its own Animator, so the cached one and its state are
                // cleared for SetAnim to find it.
                _anim = null;
                _animState = -1;
            }
            SetAnim(1);
            var col = GetComponent<CapsuleCollider>();
            if (col != null) col.enabled = true;
            Place();
        }

        private void Place()
        {
            transform.position = _path.path.GetPointAtDistance(_distance, EndOfPathInstruction.Loop);
            // Поворот только по горизонту:
            Quaternion r = _path.path.GetRotationAtDistance(_distance, EndOfPathInstruction.Loop);
            // Only the path's yaw is kept, so pedestrians stay upright on sloped paths.
            transform.rotation = Quaternion.Euler(0f, r.eulerAngles.y, 0f);
        }

        /// <summary>
        /// Swaps the controller only when the state changes; a null controller leaves the current
        /// one playing but still records the state.
        /// </summary>
        private void SetAnim(int state)
        {
            if (_anim == null) _anim = GetComponentInChildren<Animator>();
            if (_anim == null || _animState == state) return;
            _animState = state;
            // 0 — Idle, 1 — Walk, 2 — Dead
            RuntimeAnimatorController c = state == 1 ? walkController : state == 0 ? idleController : deadController;
            if (c != null) _anim.runtimeAnimatorController = c;
        }

        private void Update()
        {
            if (_path == null) return;
            // A dead pedestrian waits 10 s, then moves to a random walk path, using the found
            // distance whether or not it lies in the spawn ring.
            if (_dead)
            {
                if (Time.time > _respawnAt)
                {
                    var re = manager.RandomWalk();
                    float rd;
                    manager.TryFindSpawnDistance(re.path, out rd);
                    AssignPath(re, rd / re.path.path.length);
                }
                return;
            }

            bool blocked = SenseBlocked();
            // Speeds up and slows down at 6 m/s per second; between 0.01 and 0.15 m/s it still
            // moves but with the idle animation.
            _speed = Mathf.MoveTowards(_speed, blocked ? 0f : _walkSpeed, 6f * Time.deltaTime);
            SetAnim(_speed > 0.15f ? 1 : 0);
            if (_speed > 0.01f)
            {
                _distance += _speed * Time.deltaTime;
                Place();
            }

            // Стрим вокруг фокуса, как у машин.
            if ((Time.frameCount + _tickOffset) % 37 == 0
                && (transform.position - manager.FocusPoint).magnitude > Cp67TrafficManager.RecycleDistance)
            {
                var e = manager.RandomWalk();
                float d;
                manager.TryFindSpawnDistance(e.path, out d);
                AssignPath(e, d / e.path.path.length);
            }
        }

        // Препятствие впереди — SphereCast на 1.4 м по ходу движения.
        private bool SenseBlocked()
        {
            int n = Physics.SphereCastNonAlloc(transform.position + Vector3.up * 0.9f, 0.4f, transform.forward,
                _pedHitBuf, 1.4f, ~0, QueryTriggerInteraction.Ignore);
            for (int i = 0; i < n; i++)
            {
                Collider c = _pedHitBuf[i].collider;
                if (c == null || c.transform.IsChildOf(transform)) continue;
                if (c.tag == "Player") return true;
                if (c.GetComponentInParent<EvolveGames.PlayerController>() != null) return true;
                if (c.GetComponentInParent<Cp67TrafficCar>() != null) return true;
                if (c.GetComponentInParent<Cp67CarController>() != null) return true;
                if (c.GetComponentInParent<Cp67TrafficPed>() != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Physical collisions and trigger overlaps both go through HandleHit; a trigger supplies
        /// its attachedRigidbody.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            HandleHit(collision.rigidbody, collision.collider);
        }

        private void OnTriggerEnter(Collider other)
        {
            HandleHit(other.attachedRigidbody, other);
        }

        /// <summary>
        /// Only a player car or flying vehicle moving faster than 3 m/s kills; _dead then blocks
        /// repeat hits and the disabled capsule stops further contact.
        /// </summary>
        private void HandleHit(Rigidbody rb, Collider col)
        {
            if (_dead || rb == null) return;
            if ((col.GetComponentInParent<Cp67CarController>() != null ||
                 col.GetComponentInParent<Cp67FlyingVehicle>() != null) && rb.velocity.magnitude > 3f)
            {
                _dead = true;
                _respawnAt = Time.time + 10f;
                var cap = GetComponent<CapsuleCollider>();
                if (cap != null) cap.enabled = false;
                // ragdoll визуала: тело отделяем и отшвыриваем.
                GameObject corpse = transform.childCount > 0 ? transform.GetChild(0).gameObject : null;
                bool ragdoll = false;
                if (corpse != null)
                {
                    ragdoll = Cp67Ragdoll.TryMakeRagdoll(corpse, rb.velocity);
                    if (ragdoll)
                    {
                        _ragdollCorpse = corpse;
                        // Keeping the world position leaves the body where it fell, and it is
                        // destroyed after 12 s; if no ragdoll is made, the death animation plays
                        // instead.
                        corpse.transform.SetParent(null, true); // тело не уходит с пешеходом
                        Destroy(corpse, 12f);
                    }
                }
                if (!ragdoll) SetAnim(2);
                var clip = Resources.Load<AudioClip>("SYMETIA/SFX/car_hit");
                if (clip != null) AudioSource.PlayClipAtPoint(clip, transform.position, 0.7f);
                Cp67Hud.Notify(Cp67TrafficManager.RandomQuip(), 3f);
            }
        }
    }
}
