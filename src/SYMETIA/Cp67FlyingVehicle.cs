/*
 * Turns the object into a vehicle the player can board and fly. While parked, Update calls
 * CheckEnter each frame: a nearby active player sees a HUD prompt, and pressing E calls Enter,
 * which hides the player, makes the rigidbody dynamic and switches on the vehicle's own camera,
 * engine loop and headlights. While driving, FixedUpdate steers the rigidbody from input with a
 * force, a torque, an eased vertical speed and an eased tilt. Update handles leaving, headlight
 * toggling, the height achievement and engine pitch. Exit reverses Enter and puts the player on
 * the ground beside the vehicle, and the _driving flag is the only switch between the two modes.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Летучая кибер-буханка: в неё садишься и свободно летаешь над кибер-городом.
    /// W/S — тяга, A/D — рыскание, Space — вверх, Ctrl — вниз, Shift — форсаж,
    /// F — фары. E — покинуть машину, игрок выходит из неё рядом.
    /// </summary>
    public class Cp67FlyingVehicle : MonoBehaviour
    {
        public float thrust = 14f;
        public float liftSpeed = 7f;
        public float turnSpeed = 70f;
        public float boostMult = 1.8f;

        /// <summary>Максимальная высота подъёма над стартовой (защита от ухода в космос).</summary>
        public float maxAltitude = 120f;

        /// <summary>Амплитуда лёгкого покачивания по высоте.</summary>
        public float hoverBobAmount = 0.15f;

        Rigidbody _rb;
        GameObject _player;
        bool _driving;
        Camera _cam;
        AudioSource _engine;
        Light[] _headlights;
        bool _lightsOn = true;
        /// <summary>
        /// World Y at the moment of entering; the climb ceiling in FixedUpdate is measured from
        /// here, not from the ground.
        /// </summary>
        float _startAltitude;

        /// <summary>
        /// Highest height above the ground below, reset on each Enter and only raised while
        /// driving.
        /// </summary>
        float _maxReachedAboveGround;
        GameObject _prompt;

        void Awake()
        {
            // An existing Rigidbody is reused. It stays kinematic and gravity-free until Enter, so
            // the parked vehicle holds its place.
            _rb = GetComponent<Rigidbody>();
            if (_rb == null) _rb = gameObject.AddComponent<Rigidbody>();
            _rb.mass = 1200f;
            _rb.drag = 1.2f;
            _rb.angularDrag = 2f;
            _rb.useGravity = false;
            _rb.isKinematic = true;
            _rb.interpolation = RigidbodyInterpolation.Interpolate;

            _engine = gameObject.AddComponent<AudioSource>();
            _engine.clip = Resources.Load<AudioClip>("SYMETIA/SFX/hover_engine_loop");
            _engine.loop = true;
            _engine.spatialBlend = 1f;
            _engine.maxDistance = 50f;
            _engine.rolloffMode = AudioRolloffMode.Linear;
            _engine.volume = 0.55f;

            _headlights = new Light[2];
            for (int i = 0; i < _headlights.Length; i++)
            {
                var go = new GameObject("Headlight" + i);
                go.transform.SetParent(transform, false);
                // Two spots mirrored at x = -0.7 and 0.7 at the front, tilted 8 degrees down; they
                // start dark and are lit only by Enter.
                go.transform.localPosition = new Vector3(i == 0 ? -0.7f : 0.7f, 0.2f, 2.2f);
                go.transform.localRotation = Quaternion.Euler(8f, 0f, 0f);
                var lgt = go.AddComponent<Light>();
                lgt.type = LightType.Spot;
                lgt.range = 35f;
                lgt.spotAngle = 55f;
                lgt.intensity = 2.4f;
                lgt.color = new Color(0.75f, 0.9f, 1f);
                lgt.enabled = false;
                _headlights[i] = lgt;
            }

            // The chase camera and its AudioListener stay inactive until Enter, so while parked
            // they don't compete with the player's own camera and listener.
            var camGo = new GameObject("BukhankaCamera");
            camGo.transform.SetParent(transform, false);
            camGo.transform.localPosition = new Vector3(0f, 3.2f, -7.5f);
            camGo.transform.localRotation = Quaternion.Euler(12f, 0f, 0f);
            _cam = camGo.AddComponent<Camera>();
            camGo.AddComponent<AudioListener>();
            camGo.SetActive(false);
        }

        void Update()
        {
            if (!_driving)
            {
                CheckEnter();
                return;
            }

            // Exit runs before anything else and returns, and the next frame starts in CheckEnter
            // again; GetKeyDown is true for one frame only, so the same press doesn't re-enter.
            if (Input.GetKeyDown(KeyCode.E))
            {
                Exit();
                return;
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                // The toggle state survives leaving the vehicle, because Enter reapplies
                // _lightsOn.
                _lightsOn = !_lightsOn;
                foreach (var l in _headlights) l.enabled = _lightsOn;
            }
            RaycastHit hit;
            // Игнорируем триггер-зоны (например LIFT), чтобы мерить высоту до настоящей земли.
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 500f, ~0, QueryTriggerInteraction.Ignore))
            {
                // Height above the first non-trigger hit within 500 units; if nothing is hit, the
                // record stays as it is.
                float above = transform.position.y - hit.point.y;
                if (above > _maxReachedAboveGround) _maxReachedAboveGround = above;
                // Once the record reaches 67 units, Unlock is called again on every later driving
                // frame.
                if (_maxReachedAboveGround >= 67f) Cp67Achievements.Unlock("ACH_BUKHANKA_67M");
            }
            // Target pitch rises linearly from 1 at rest to 1.5 at 20 units/s and stays there; for
            // example 10 units/s gives 1.25. The Lerp eases the actual pitch toward it.
            float pitchTarget = 1f + Mathf.Clamp01(_rb.velocity.magnitude / 20f) * 0.5f;
            _engine.pitch = Mathf.Lerp(_engine.pitch, pitchTarget, Time.deltaTime * 2f);
        }

        void FixedUpdate()
        {
            if (!_driving) return;

            float fwd = Input.GetAxis("Vertical");
            float turn = Input.GetAxis("Horizontal");
            bool up = Input.GetKey(KeyCode.Space);
            bool down = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            float boost = Input.GetKey(KeyCode.LeftShift) ? boostMult : 1f;

            // ForceMode.Acceleration ignores the 1200 mass: full W with Shift gives 14 * 1.8 =
            // 25.2 units/s² forward, held back by the drag of 1.2.
            _rb.AddForce(transform.forward * fwd * thrust * boost, ForceMode.Acceleration);
            // Angular acceleration about world up is 70 * Deg2Rad * 40 ≈ 48.9 rad/s² at full A or
            // D, damped by the angular drag of 2.
            _rb.AddTorque(Vector3.up * turn * turnSpeed * Mathf.Deg2Rad * 40f, ForceMode.Acceleration);

            float targetVy = 0f;
            // Climbing is allowed only below start altitude plus maxAltitude. Holding Space and
            // Ctrl together cancels to zero.
            if (up && transform.position.y < _startAltitude + maxAltitude)
                targetVy += liftSpeed;
            if (down)
                targetVy -= liftSpeed;

            var v = _rb.velocity;
            // The vertical speed is eased toward the target instead of set, so with no lift keys
            // it decays toward a hover. At a 0.02 s step it closes 6% of the gap per tick.
            v.y = Mathf.Lerp(v.y, targetVy, Time.fixedDeltaTime * 3f);
            _rb.velocity = v;

            // Keeps the current yaw and replaces pitch and roll with a lean of fwd * 6 and -turn *
            // 8 degrees. Because the axes stay within -1..1, that is at most 6 and 8 degrees.
            Quaternion tilt = Quaternion.Euler(
                Mathf.Clamp(fwd * 6f, -8f, 8f),
                transform.eulerAngles.y,
                Mathf.Clamp(-turn * 8f, -10f, 10f));
            // Slerping 2.5 × step of the way each tick settles the lean gradually instead of
            // snapping to it.
            _rb.MoveRotation(Quaternion.Slerp(transform.rotation, tilt, Time.fixedDeltaTime * 2.5f));

            // Always-on subtle bob.
            float bob = Mathf.Sin(Time.time * 1.7f) * hoverBobAmount;
            // An acceleration swinging between ±hoverBobAmount with a period of about 3.7 s (2π /
            // 1.7).
            _rb.AddForce(Vector3.up * bob, ForceMode.Acceleration);
        }

        void CheckEnter()
        {
            var player = Symetia.FindPlayer();
            // A missing or inactive player gets no prompt. This includes the whole ride, since
            // Enter deactivates the player.
            if (player == null || !player.activeInHierarchy)
            {
                HidePrompt();
                return;
            }

            // Within 4.5 units the prompt is re-sent every frame, because the HUD drops a prompt
            // that isn't refreshed for more than two frames.
            if (Vector3.Distance(player.transform.position, transform.position) < 4.5f)
            {
                ShowPrompt();
                if (Input.GetKeyDown(KeyCode.E))
                    Enter(player);
            }
            else
            {
                HidePrompt();
            }
        }

        void ShowPrompt()
        {
            Cp67Hud.Prompt(Symetia.T("E — сесть в кибер-буханку", "E — enter the cyber-bukhanka"));
        }

        /// <summary>
        /// There is nothing to clear here: the HUD prompt expires by itself once ShowPrompt stops
        /// refreshing it.
        /// </summary>
        void HidePrompt() { }

        void Enter(GameObject player)
        {
            _player = player;
            _driving = true;
            // The player object is deactivated, so its own controller and camera stop while the
            // vehicle camera takes over.
            _player.SetActive(false);
            _rb.isKinematic = false;
            _cam.gameObject.SetActive(true);
            _engine.Play();
            foreach (var l in _headlights) l.enabled = _lightsOn;
            // Reset for each ride: both the ceiling and the 67-unit record count from this entry.
            _startAltitude = transform.position.y;
            _maxReachedAboveGround = 0f;
            Cp67Achievements.Unlock("ACH_BUKHANKA");
            Cp67Hud.Notify(Symetia.T("Кибер-буханка: Space — вверх, Ctrl — вниз, Shift — форсаж, E — выйти", "Cyber-bukhanka: Space — up, Ctrl — down, Shift — boost, E — exit"), 6f);
        }

        void Exit()
        {
            _driving = false;
            _engine.Stop();
            _cam.gameObject.SetActive(false);
            foreach (var l in _headlights) l.enabled = false;

            // The spot starts 2.2 units to the vehicle's left and 0.5 up. A ray is cast down from
            // 2 units higher, and a solid hit within 300 units puts the player 1.1 units above it;
            // with no hit the raw spot is used.
            Vector3 spawn = transform.position + transform.right * -2.2f + Vector3.up * 0.5f;
            RaycastHit hit;
            // Игнорируем триггер-зоны (например LIFT), иначе луч примет их за "землю"
            // и игрок окажется в небе.
            if (Physics.Raycast(spawn + Vector3.up * 2f, Vector3.down, out hit, 300f, ~0, QueryTriggerInteraction.Ignore))
                spawn = hit.point + Vector3.up * 1.1f;

            // Freezes the vehicle where it is, even in mid-air, until the next Enter.
            _rb.isKinematic = true;
            if (_player != null)
            {
                var cc = _player.GetComponent<CharacterController>();
                // The CharacterController is disabled around the move, because while enabled it
                // would overwrite a position that is set directly.
                if (cc) cc.enabled = false;
                _player.transform.position = spawn;
                if (cc) cc.enabled = true;
                _player.SetActive(true);
            }
        }
    }
}
