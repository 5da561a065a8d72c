/*
 * Makes a car the player can drive. Walking within 4.5 units and pressing E disables the player
 * object and switches on a child camera. From then on, input drives the WheelColliders each
 * physics step until E is pressed again, which brakes all wheels and puts the player back beside
 * the left door. Awake does all the setup once: rigidbody tuning, pairing each WheelCollider with
 * the nearest wheel-named mesh, engine and horn audio, and the camera. Update handles keys, wheel
 * visuals, engine pitch and the HUD prompt. FixedUpdate applies torque, brakes and downforce only
 * while driving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Enterable "cyber-zhiguli": simple but satisfying Rigidbody + WheelCollider drivetrain,
    /// chase camera, headlights, horn. Press E near the car to drive.
    /// </summary>
    public class Cp67CarController : MonoBehaviour
    {
        public float motorTorque = 1400f;
        public float brakeTorque = 3200f;
        public float maxSteer = 28f;
        public float handbrakeTorque = 4000f;
        public float maxSpeedKmh = 140f;
        public float downforce = 40f;

        private Rigidbody _rb;
        private readonly List<Axle> _axles = new List<Axle>();
        private GameObject _player;
        private Camera _cam;
        private AudioSource _engine;
        private AudioSource _horn;
        private Light[] _lights;
        private bool _driving;
        private bool _lightsOn = true;
        private Vector3 _home;
        private int _hornCount;

        public bool IsDriving { get { return _driving; } }

        private class Axle
        {
            public WheelCollider col;
            public Transform mesh;
            public bool front;
            public bool motor;
        }

        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            if (_rb == null) _rb = gameObject.AddComponent<Rigidbody>();
            _rb.mass = 1100f;
            _rb.drag = 0.15f;
            _rb.angularDrag = 2.5f;
            _rb.interpolation = RigidbodyInterpolation.Interpolate;
            _rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // Moves the centre of mass 0.6 units down from where the colliders place it; a lower
            // centre makes the body less prone to rolling over.
            _rb.centerOfMass += new Vector3(0f, -0.6f, 0f);

            var cols = GetComponentsInChildren<WheelCollider>(true);
            // pair wheel colliders with nearby wheel meshes (visual spin)
            var wheelMeshes = new List<Transform>();
            foreach (var mr in GetComponentsInChildren<MeshRenderer>(true))
            {
                string n = mr.name.ToLower();
                // Wheel meshes are recognised only by these substrings in the lower-cased renderer
                // name.
                if (n.Contains("wheel") || n.Contains("tire") || n.Contains("tyre") || n.Contains("roda"))
                    wheelMeshes.Add(mr.transform);
            }
            // mid is the mean local z of all wheel colliders, and wheels at or ahead of it steer.
            // With two wheels at z 1.3 and two at -1.2, mid is 0.05, so the 1.3 pair is the front.
            // With no colliders, mid is 0 and the axle list stays empty.
            float sumZ = 0f;
            foreach (var wc in cols) sumZ += transform.InverseTransformPoint(wc.transform.position).z;
            float mid = cols.Length > 0 ? sumZ / cols.Length : 0f;
            foreach (var wc in cols)
            {
                var ax = new Axle();
                ax.col = wc;
                float lz = transform.InverseTransformPoint(wc.transform.position).z;
                ax.front = lz >= mid;
                // Every axle is driven, so all wheels receive throttle torque.
                ax.motor = true;
                // nearest wheel mesh
                Transform best = null;
                // A mesh must lie within 0.6 units of the collider; otherwise mesh stays null and
                // that wheel is skipped in the visual update.
                float bestD = 0.6f;
                foreach (var m in wheelMeshes)
                {
                    float d = Vector3.Distance(m.position, wc.transform.position);
                    if (d < bestD) { bestD = d; best = m; }
                }
                ax.mesh = best;
                _axles.Add(ax);
            }

            _lights = GetComponentsInChildren<Light>(true);

            // engine sound
            _engine = gameObject.AddComponent<AudioSource>();
            _engine.clip = Resources.Load<AudioClip>("SYMETIA/SFX/engine_loop");
            _engine.loop = true;
            _engine.spatialBlend = 1f;
            _engine.volume = 0.5f;
            _engine.maxDistance = 45f;
            _engine.rolloffMode = AudioRolloffMode.Linear;

            _horn = gameObject.AddComponent<AudioSource>();
            _horn.clip = Resources.Load<AudioClip>("SYMETIA/SFX/car_horn");
            _horn.spatialBlend = 1f;
            _horn.volume = 0.7f;

            // driving camera
            var camGo = new GameObject("CarCamera");
            camGo.transform.SetParent(transform, false);
            // The camera is a rigid child 2.6 up and 6.2 behind, tilted 10 degrees down. It has
            // its own AudioListener and stays inactive until Enter.
            camGo.transform.localPosition = new Vector3(0f, 2.6f, -6.2f);
            camGo.transform.localRotation = Quaternion.Euler(10f, 0f, 0f);
            _cam = camGo.AddComponent<Camera>();
            camGo.AddComponent<AudioListener>();
            camGo.SetActive(false);

            // The position at Awake time is where L returns the car.
            _home = transform.position;
        }

        private void Update()
        {
            // While parked, only the proximity check runs.
            if (!_driving)
            {
                CheckEnter();
                return;
            }

            // Exit returns before anything else, so no driving prompt is shown on the exit frame.
            if (Input.GetKeyDown(KeyCode.E))
            {
                Exit();
                return;
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                _lightsOn = !_lightsOn;
                foreach (var lt in _lights) if (lt) lt.enabled = _lightsOn;
            }
            if (Input.GetKeyDown(KeyCode.G)) Honk();
            if (Input.GetKeyDown(KeyCode.L)) TeleportHome();

            // wheel visuals
            foreach (var ax in _axles)
            {
                if (ax.mesh == null) continue;
                Vector3 wp; Quaternion wr;
                ax.col.GetWorldPose(out wp, out wr);
                ax.mesh.position = wp;
                ax.mesh.rotation = wr;
            }

            // Speed in m/s times 3.6 gives km/h. The pitch target runs from 0.8 at rest to 2.4 at
            // maxSpeedKmh, so 70 of 140 km/h gives 1.6; Lerp eases toward it over frames.
            float kmh = _rb.velocity.magnitude * 3.6f;
            _engine.pitch = Mathf.Lerp(_engine.pitch, 0.8f + Mathf.Clamp01(kmh / maxSpeedKmh) * 1.6f,
                Time.deltaTime * 3f);

            Cp67Hud.Prompt(Symetia.T(
                "City 67  " + Mathf.RoundToInt(kmh) + " км/ч   E — выйти",
                "City 67  " + Mathf.RoundToInt(kmh) + " km/h   E — exit"));
        }

        private void FixedUpdate()
        {
            if (!_driving) return;
            float throttle = Input.GetAxis("Vertical");
            float steer = Input.GetAxis("Horizontal");
            float kmh = _rb.velocity.magnitude * 3.6f;
            // less steering at speed
            float steerLimit = Mathf.Lerp(1f, 0.45f, Mathf.Clamp01(kmh / 90f));
            float angle = steer * maxSteer * steerLimit;
            bool handbrake = Input.GetKey(KeyCode.Space);

            float fwdDot = Vector3.Dot(_rb.velocity, transform.forward);
            // Braking applies when input opposes motion along the car's forward axis by more than
            // 1 m/s. Below that, S drives the motor backward, so holding S from near-stop
            // reverses.
            bool braking = (throttle < -0.1f && fwdDot > 1f) || (throttle > 0.1f && fwdDot < -1f);

            foreach (var ax in _axles)
            {
                if (ax.front) ax.col.steerAngle = angle;

                // The handbrake acts only on rear axles; front axles fall through to the other
                // branches.
                if (handbrake && !ax.front)
                {
                    ax.col.brakeTorque = handbrakeTorque;
                    ax.col.motorTorque = 0f;
                }
                else if (braking)
                {
                    ax.col.brakeTorque = brakeTorque;
                    ax.col.motorTorque = 0f;
                }
                else if (Mathf.Abs(throttle) > 0.05f && kmh < maxSpeedKmh)
                {
                    ax.col.brakeTorque = 0f;
                    ax.col.motorTorque = ax.motor ? throttle * motorTorque : 0f;
                }
                else
                {
                    ax.col.motorTorque = 0f;
                    // With no input, a light 250 brake torque slows the car instead of letting it
                    // roll freely.
                    ax.col.brakeTorque = 250f;
                }
            }
            // Downforce grows linearly with speed along the car's own down axis; at 20 m/s it is
            // 40 × 20 = 800.
            _rb.AddForce(-transform.up * downforce * _rb.velocity.magnitude);
        }

        private void Honk()
        {
            if (_horn.clip != null) _horn.Play();
            _hornCount++;
            // The count lives in this object only, not in PlayerPrefs; Unlock ignores the calls
            // after the first unlock.
            if (_hornCount >= 67) Cp67Achievements.Unlock("ACH_HORN_67");
        }

        private void TeleportHome()
        {
            // Velocities are cleared so the car arrives still. Then it is placed 0.6 above ground
            // found by a ray from 30 above home, and only its yaw is kept so it lands upright.
            _rb.velocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
            var pos = _home;
            RaycastHit hit;
            if (Physics.Raycast(_home + Vector3.up * 30f, Vector3.down, out hit, 200f, ~0, QueryTriggerInteraction.Ignore))
                pos = hit.point + Vector3.up * 0.6f;
            transform.position = pos;
            transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
        }

        private void CheckEnter()
        {
            var player = Symetia.FindPlayer();
            // An inactive player, for example one already inside a car, cannot enter.
            if (player == null || !player.activeInHierarchy) return;
            if (Vector3.Distance(player.transform.position, transform.position) < 4.5f)
            {
                Cp67Hud.Prompt(Symetia.T("E — сесть в кибер-жигули", "E — enter the cyber-zhiguli"));
                // Update returns after CheckEnter, so this E press cannot also trigger Exit in the
                // same frame.
                if (Input.GetKeyDown(KeyCode.E)) Enter(player);
            }
        }

        private void Enter(GameObject player)
        {
            _player = player;
            _driving = true;
            // The player is hidden rather than moved while driving; Exit moves it and shows it
            // again.
            _player.SetActive(false);
            _cam.gameObject.SetActive(true);
            _engine.Play();
            foreach (var lt in _lights) if (lt) lt.enabled = _lightsOn;
            Cp67Achievements.Unlock("ACH_ZHIGULI");
            Cp67Hud.Notify(Symetia.T(
                "Кибер-жигули: W/S — газ/тормоз, A/D — руль, Space — ручник, G — гудок, F — фары, L — домой, E — выйти",
                "Cyber-zhiguli: W/S — gas/brake, A/D — steer, Space — handbrake, G — horn, F — lights, L — home, E — exit"), 7f);
        }

        private void Exit()
        {
            _driving = false;
            _engine.Stop();
            _cam.gameObject.SetActive(false);
            // Full brake torque on every wheel keeps the parked car from rolling.
            foreach (var ax in _axles)
            {
                ax.col.motorTorque = 0f;
                ax.col.brakeTorque = brakeTorque;
            }
            // spawn player beside left door, snapped to ground
            Vector3 spot = transform.position + transform.right * -2.4f + Vector3.up * 0.5f;
            RaycastHit hit;
            if (Physics.Raycast(spot + Vector3.up * 2f, Vector3.down, out hit, 300f, ~0, QueryTriggerInteraction.Ignore))
                spot = hit.point + Vector3.up * 1.1f;
            if (_player != null)
            {
                var cc = _player.GetComponent<CharacterController>();
                // The CharacterController is disabled during the move because an enabled one can
                // override a direct position change.
                if (cc) cc.enabled = false;
                _player.transform.position = spot;
                if (cc) cc.enabled = true;
                _player.SetActive(true);
            }
        }
    }
}
