/*
 * Drives a WheelCollider car that the Player-tagged object can enter and leave with E near a door
 * point. Start sets up the Rigidbody, picks stats from the body name and tunes wheel friction. It
 * also marks each wheel as front or rear by its position along the car, pairs each wheel with a
 * nearby wheel mesh, and builds a chase camera that stays off until someone enters. Update reads
 * input and handles entering and leaving; FixedUpdate turns that input into steering, torque and
 * brake values for each wheel; LateUpdate eases the camera back and up as speed rises. KMh is
 * recomputed every physics step and, while someone is driving, copied to
 * hit_detector.speed_active.
 */
using UnityEngine;

/// <summary>
/// Лёгкая физическая машина на WheelCollider: разгон, руль, тормоза, ручник и чейз-камера.
/// </summary>
public class MSVehicleControllerFree : MonoBehaviour
{
    #region Public fields (используются другими скриптами со сцены)

    [Header("Совместимость со сценой (не переименовывать)")]
    public GameObject[] doorPosition;
    public GameObject textobj;          // выключается при старте
    public GameObject teleport;         // точка телепорта (клавиша L и триггер teleport_home)
    public GameObject lights;           // фары
    public GameObject position_car;
    [HideInInspector] public bool isInsideTheCar = false;
    /// <summary>
    /// When true, E is ignored and FixedUpdate only syncs wheel meshes, but a driver already inside
    /// stays inside.
    /// </summary>
    [HideInInspector] public bool disableVehicle = false;
    /// <summary>
    /// Velocity magnitude in m/s times 3.6, refreshed every FixedUpdate, so 10 m/s reads 36.
    /// </summary>
    [HideInInspector] public float KMh;

    /// <summary>
    /// Except for brakeTorque, Start overwrites these through ApplyBodyCharacter; maxSteerAngle
    /// keeps its Inspector value when no body name matches.
    /// </summary>
    [Header("Характер машины (переопределяется типом кузова)")]
    public float engineTorque = 1450f;
    public float topSpeedKmh = 120f;       // предельная скорость
    public float maxSteerAngle = 32f;      // градусов на самых низких скоростях
    public float brakeTorque = 3200f;
    public float vehicleMass = 1250f;
    /// <summary>
    /// Lerped into tyre stiffness: 0 gives 0.7 forward and 0.8 sideways, 1 gives 1.6 and 2.
    /// </summary>
    [Range(0f, 1f)] public float grip = 0.85f;

    #endregion

    #region Внутренности

    private Rigidbody _rb;
    private WheelCollider[] _wheels;
    /// <summary>
    /// Parallel to _wheels; front wheels steer and get 40% of torque, rear wheels get 60% and
    /// respond to the handbrake.
    /// </summary>
    private bool[] _isFront;                 // какие колёса передние (рулевые)
    /// <summary>
    /// Parallel to _wheels; an entry stays null when no wheel mesh was found within range.
    /// </summary>
    private Transform[] _wheelVisuals;
    private AudioSource _engine;             // первый AudioSource с clip (опционально)
    private Camera _chaseCam;
    /// <summary>
    /// Read from input in Update and applied in FixedUpdate.
    /// </summary>
    private float _throttle;                  // -1..1
    private float _steer;                     // -1..1
    private bool _handbrake;
    /// <summary>
    /// Keeps the player object that was deactivated on entry, so that leaving can move it to the
    /// door and turn it back on.
    /// </summary>
    private GameObject _driver;               // игрок, выключенный на время поездки

    #endregion

    #region Unity lifecycle

    private void Start()
    {
        _rb = GetComponent<Rigidbody>();
        if (_rb == null) _rb = gameObject.AddComponent<Rigidbody>();
        // Runs before mass is assigned, so the mass chosen for the body type is what the Rigidbody
        // receives.
        ApplyBodyCharacter();
        _rb.mass = vehicleMass;
        // Puts the centre of mass below the origin, which makes the car less likely to tip over.
        _rb.centerOfMass = new Vector3(0f, -0.55f, 0.05f);
        _rb.interpolation = RigidbodyInterpolation.Interpolate;
        _rb.angularDrag = 1.2f;

        _wheels = GetComponentsInChildren<WheelCollider>();
        _isFront = new bool[_wheels.Length];
        float avgZ = 0f;
        foreach (WheelCollider w in _wheels) avgZ += transform.InverseTransformPoint(w.transform.position).z;
        // Max(1, …) prevents division by zero when there are no WheelColliders.
        avgZ /= Mathf.Max(1, _wheels.Length);
        for (int i = 0; i < _wheels.Length; i++)
        {
            // Wheels ahead of the mean local Z count as front; wheels at z = 1.3, 1.3, -1.2, -1.2
            // give a mean of 0.05, so only the 1.3 pair steers.
            _isFront[i] = transform.InverseTransformPoint(_wheels[i].transform.position).z > avgZ;
            // сцепление шин зависит от класса машины
            WheelFrictionCurve fwd = _wheels[i].forwardFriction;
            WheelFrictionCurve side = _wheels[i].sidewaysFriction;
            // With grip 0.85, forward stiffness is 1.465 and sideways stiffness is 1.82.
            fwd.stiffness = Mathf.Lerp(0.7f, 1.6f, grip);
            side.stiffness = Mathf.Lerp(0.8f, 2f, grip);
            _wheels[i].forwardFriction = fwd;
            _wheels[i].sidewaysFriction = side;
        }

        // Needs _wheels to be filled first, because it sizes its array from it.
        MapWheelVisuals();

        // engine, если есть аудио-источник с clip
        foreach (AudioSource a in GetComponentsInChildren<AudioSource>(true))
        {
            // The first AudioSource in hierarchy order that has a clip becomes the engine; the
            // others are left alone.
            if (a.clip != null) { _engine = a; break; }
        }
        if (_engine != null)
        {
            _engine.loop = true;
            _engine.spatialBlend = 1f;
            _engine.playOnAwake = false;
            // Kept silent until EnterInVehicle starts it.
            _engine.Stop();
        }

        // Чейз-камера и её слушатель — выключены, пока мы не сели. После входа активируем.
        foreach (Camera c in GetComponentsInChildren<Camera>(true)) c.gameObject.SetActive(false);
        // Disables every existing camera and listener under the car, so only the chase camera
        // added next can render or hear from it.
        foreach (AudioListener l in GetComponentsInChildren<AudioListener>(true)) l.enabled = false;
        GameObject camGo = new GameObject("SYMETIA_ChaseCam");
        camGo.transform.SetParent(transform, false);
        camGo.transform.localPosition = new Vector3(0f, 2.6f, -6.5f);
        camGo.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);
        _chaseCam = camGo.AddComponent<Camera>();
        camGo.AddComponent<AudioListener>();
        // Stays inactive, together with its listener, until EnterInVehicle.
        camGo.SetActive(false);

        // doorPosition — массив из 1 пустого узла, если на сцене не задан; placed «левее кузова»
        if (doorPosition == null || doorPosition.Length == 0 || doorPosition[0] == null)
        {
            doorPosition = new GameObject[1];
            doorPosition[0] = new GameObject("doorPos");
            doorPosition[0].transform.SetParent(transform, false);
            doorPosition[0].transform.localPosition = new Vector3(-1.6f, 0.4f, 0.2f);
        }

        // The lights come back on only when someone enters or presses F.
        if (lights != null) lights.SetActive(false);
        if (textobj != null) textobj.SetActive(false);
    }

    /// <summary>
    /// Подбирает характеристики по имени первого узла иерархии (включая корень) с «body» или «lada» в имени
    /// (LADA, Coupe, SUV, PickUp, Van); иначе — небольшой разброс по хэшу имени объекта.
    /// </summary>
    private void ApplyBodyCharacter()
    {
        // Left empty when no node matches, which falls through to the hash-based branch.
        string body = "";
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            string n = t.name.ToLowerInvariant();
            if (n.Contains("body") || n.Contains("lada")) { body = n; break; }
        }

        // The order of checks decides ties: a name containing both "suv" and "van" gets the SUV
        // stats.
        if (body.Contains("lada"))      { vehicleMass = 980f;  engineTorque = 1500f; topSpeedKmh = 135f; maxSteerAngle = 35f; grip = 0.62f; }
        else if (body.Contains("coupe"))   { vehicleMass = 1150f; engineTorque = 1750f; topSpeedKmh = 150f; maxSteerAngle = 33f; grip = 0.80f; }
        else if (body.Contains("suv"))     { vehicleMass = 1650f; engineTorque = 1600f; topSpeedKmh = 118f; maxSteerAngle = 30f; grip = 0.90f; }
        else if (body.Contains("pickup"))  { vehicleMass = 1700f; engineTorque = 1800f; topSpeedKmh = 112f; maxSteerAngle = 29f; grip = 0.82f; }
        else if (body.Contains("van"))     { vehicleMass = 1900f; engineTorque = 1550f; topSpeedKmh = 100f; maxSteerAngle = 27f; grip = 0.88f; }
        else
        {
            // Gives a value from 0 to 0.99: a hash of -12345 becomes 45, then 0.45, for a mass of
            // 1317.5 and torque of 1499.
            float seed = (Mathf.Abs(gameObject.name.GetHashCode()) % 100) / 100f;
            vehicleMass = Mathf.Lerp(1250f, 1400f, seed);
            engineTorque = Mathf.Lerp(1400f, 1620f, seed);
            topSpeedKmh = Mathf.Lerp(120f, 132f, seed);
            grip = Mathf.Lerp(0.78f, 0.88f, seed);
        }
    }

    private void MapWheelVisuals()
    {
        _wheelVisuals = new Transform[_wheels.Length];
        // Для каждого WheelCollider берём ближайший renderer с «wheel»/«roda»/«pneu» в имени (не дальше 1.2 м).
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < _wheels.Length; i++)
        {
            MeshRenderer best = null;
            // The starting value is the distance limit; a mesh must be strictly closer than 1.2 to
            // be chosen.
            float bestDist = 1.2f;
            foreach (MeshRenderer r in renderers)
            {
                string n = r.gameObject.name.ToLowerInvariant();
                if (n.Contains("wheel") || n.Contains("roda") || n.Contains("pneu"))
                {
                    // Measured from the renderer's bounds centre rather than its pivot, so meshes
                    // with offset pivots still match.
                    float d = Vector3.Distance(r.bounds.center, _wheels[i].transform.position);
                    if (d < bestDist) { bestDist = d; best = r; }
                }
            }
            if (best != null) _wheelVisuals[i] = best.transform;
        }
    }

    /// <summary>Вход в машину: камера, звук двигателя, фары, курсор блокируется.</summary>
    public void EnterInVehicle()
    {
        isInsideTheCar = true;
        if (_chaseCam != null) _chaseCam.gameObject.SetActive(true);
        // Volume is reset on every entry; Update then drives the pitch from speed.
        if (_engine != null) { _engine.volume = 0.5f; _engine.Play(); }
        if (lights != null) lights.SetActive(true);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>Выход из машины: всё выключается, колёса слегка притормаживаются.</summary>
    public void ExitTheVehicle()
    {
        isInsideTheCar = false;
        _throttle = _steer = 0f;
        _handbrake = false;
        if (_chaseCam != null) _chaseCam.gameObject.SetActive(false);
        if (_engine != null) _engine.Stop();
        if (lights != null) lights.SetActive(false);
        if (_wheels != null)
        {
            foreach (WheelCollider w in _wheels)
            {
                w.motorTorque = 0f;
                // FixedUpdate stops writing wheel values when no one is driving, so this 40%
                // holding brake stays on until the next entry.
                w.brakeTorque = brakeTorque * 0.4f;
            }
        }
    }

    private void Update()
    {
        // E у двери (doorPosition[0]) — сесть; E в машине — выйти к двери
        if (Input.GetKeyDown(KeyCode.E) && !disableVehicle)
        {
            // Looked up on every E press; entering needs the player within 2.5 units of the first
            // door node.
            GameObject player = GameObject.FindWithTag("Player");
            if (isInsideTheCar)
            {
                ExitTheVehicle();
                // Exiting moves the stored _driver, not the object found above, to the door node.
                _driver.transform.position = doorPosition[0].transform.position;
                _driver.SetActive(true);
            }
            else if (player != null && Vector3.Distance(player.transform.position, doorPosition[0].transform.position) < 2.5f)
            {
                _driver = player;
                // FindWithTag only finds active objects, so while driving only the stored _driver
                // reference can bring the player back.
                player.SetActive(false);
                EnterInVehicle();
            }
        }
        if (!isInsideTheCar || disableVehicle) return;

        _throttle = Input.GetAxis("Vertical");
        _steer = Input.GetAxis("Horizontal");
        // Holding Space applies the handbrake.
        _handbrake = Input.GetKey(KeyCode.Space);

        if (Input.GetKeyDown(KeyCode.F) && lights != null) lights.SetActive(!lights.activeSelf);

        // L — телепорт к точке teleport
        if (Input.GetKeyDown(KeyCode.L) && teleport != null)
        {
            // Velocities are zeroed first so the car arrives at rest instead of keeping its
            // momentum.
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
            transform.position = teleport.transform.position;
            transform.rotation = teleport.transform.rotation;
            teleport_to_home th = FindObjectOfType<teleport_to_home>();
            if (th != null) th.poscar = true;
        }

        // Pitch eases toward 0.85 at rest and 1.95 at top speed; 60 of 120 km/h targets 1.4,
        // approached at a rate of 3 per second.
        if (_engine != null) _engine.pitch = Mathf.Lerp(_engine.pitch, 0.85f + KMh / topSpeedKmh * 1.1f, Time.deltaTime * 3f);
    }

    private void FixedUpdate()
    {
        // Guards against physics steps that run before Start has set up the body and wheels.
        if (_rb == null || _wheels == null) return;
        KMh = _rb.velocity.magnitude * 3.6f;
        if (isInsideTheCar) hit_detector.speed_active = KMh;

        if (!isInsideTheCar || disableVehicle)
        {
            // без водителя — только синхронизируем визуал
            SyncWheelVisuals();
            return;
        }

        // 0 at rest, 1 at topSpeedKmh or above.
        float speedRatio = Mathf.Clamp01(KMh / topSpeedKmh);
        // Steering shrinks to 42% at top speed; at half of top speed with full input, 32 × 0.71
        // gives 22.7 degrees.
        float steerAngle = maxSteerAngle * Mathf.Lerp(1f, 0.42f, speedRatio) * _steer;
        // Reverse drive starts only once forward speed is under 1 m/s. Above 0.5 m/s, negative
        // throttle also sets the braking flag.
        bool reversing = _throttle < -0.05f && Vector3.Dot(_rb.velocity, transform.forward) < 1f;

        // Крутящий момент убывает квадратично с ростом скорости; задний ход — 65% момента
        float wheelTorque = engineTorque * _throttle * (reversing ? 0.65f : (1f - speedRatio * speedRatio));
        // Forward input while rolling backward faster than 0.5 m/s also brakes, just like the
        // reverse-input case.
        bool braking = (_throttle > 0.05f && Vector3.Dot(_rb.velocity, transform.forward) < -0.5f)
                      || (_throttle < -0.05f && Vector3.Dot(_rb.velocity, transform.forward) > 0.5f);

        for (int i = 0; i < _wheels.Length; i++)
        {
            WheelCollider w = _wheels[i];
            if (_isFront[i]) w.steerAngle = steerAngle;
            // Drive torque falls off as 1 − speedRatio²; 1450 at full throttle and half of top
            // speed gives 1087.5, split into 435 per front wheel and 652.5 per rear wheel.
            w.motorTorque = _isFront[i] ? wheelTorque * 0.4f : wheelTorque * 0.6f;

            // Later assignments win: coasting drag (throttle near zero, above 1 km/h) applies on
            // every wheel, and handbrake replaces it and normal braking on rear wheels.
            float b = 0f;
            if (braking) b = brakeTorque;
            // With brakeTorque 3200, coasting drag is 192 and the handbrake puts 4480 on each rear
            // wheel.
            if (Mathf.Abs(_throttle) < 0.05f && KMh > 1f) b = brakeTorque * 0.06f;
            if (_handbrake && !_isFront[i]) b = brakeTorque * 1.4f;
            w.brakeTorque = b;

            // ручник снижает боковое сцепление задних колёс, чтобы машину заносило
            if (!_isFront[i])
            {
                WheelFrictionCurve sideF = w.sidewaysFriction;
                // With grip 0.85 the handbrake drops rear sideways stiffness to 0.84 from 1.82,
                // the same value Start sets.
                sideF.stiffness = _handbrake ? Mathf.Lerp(0.5f, 0.9f, grip) : Mathf.Lerp(0.8f, 2f, grip);
                w.sidewaysFriction = sideF;
            }
        }

        // прижимная сила — чтобы колёса плотнее прилипали на высоких скоростях
        _rb.AddForce(-transform.up * (KMh * 18f));
        // The downforce just applied grows linearly with speed, so 100 km/h pushes down with 1800;
        // visuals are synced last in both the driven and the idle paths.
        SyncWheelVisuals();
    }

    private void SyncWheelVisuals()
    {
        // Null only before Start has mapped the wheels.
        if (_wheelVisuals == null) return;
        for (int i = 0; i < _wheels.Length; i++)
        {
            Transform vis = _wheelVisuals[i];
            // Wheels without a matched mesh are skipped.
            if (vis == null) continue;
            Vector3 pos;
            Quaternion rot;
            // Gets the wheel's world position and rotation, including suspension travel and spin,
            // for the mesh to copy.
            _wheels[i].GetWorldPose(out pos, out rot);
            vis.position = pos;
            vis.rotation = rot;
        }
    }

    private void LateUpdate()
    {
        if (!isInsideTheCar || _chaseCam == null) return;
        // мягкая чейз-камера: с ростом скорости поднимается и отъезжает назад
        Transform t = _chaseCam.transform;
        // At 100 km/h the target is (0, 3.0, -7.7), compared with (0, 2.6, -6.5) at rest.
        Vector3 target = new Vector3(0f, 2.6f + KMh * 0.004f, -6.5f - KMh * 0.012f);
        // Each frame closes a fraction of the remaining gap (deltaTime × 4), so the camera trails
        // behind changes in speed.
        t.localPosition = Vector3.Lerp(t.localPosition, target, Time.deltaTime * 4f);
        t.localRotation = Quaternion.Slerp(t.localRotation, Quaternion.Euler(10f, 0f, 0f), Time.deltaTime * 4f);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Sends the car to the teleport point on touching a teleport_home-tagged trigger, whether
        // or not anyone is driving; unlike the L key, it sets no flag on teleport_to_home.
        if (other.gameObject.tag == "teleport_home" && teleport != null && _rb != null)
        {
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
            transform.position = teleport.transform.position;
            transform.rotation = teleport.transform.rotation;
        }
    }

    #endregion
}
