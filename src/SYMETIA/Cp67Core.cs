/*
 * Holds shared helpers and the enemy types. The static Symetia class supplies achievement IDs and
 * their localized titles, the RU/EN text picker used across the game, a game-scene check and the
 * player lookup. Cp67EnemyBase keeps health and becomes aggressive when hit. On death it records
 * kill achievements, drops a random pickup, reports to side missions and removes itself, and its
 * ShootAtPlayer rate-limits fire and spawns Cp67Projectile bolts owned by the shooter.
 * Cp67EnemyDrone patrols in the air and chases and fires once aggressive, while Cp67EnemyGuard
 * walks toward the player and fires within range.
 */
using System;
using UnityEngine;
using EvolveGames;

namespace SYMETIA
{
    // ---------------------------------------------------------------
    // Core helpers
    // ---------------------------------------------------------------
    public static class Symetia
    {
        public const string Version = "1.0";

        // --- achievement IDs ---
        public const string ACH_CASE_STARTED    = "ACH_CASE_STARTED";
        public const string ACH_CASE_CLOSED     = "ACH_CASE_CLOSED";
        public const string ACH_CASE_CLOSED_ALT = "ACH_CASE_CLOSED_ALT";
        public const string ACH_ALL_DRONES      = "ACH_ALL_DRONES";
        public const string ACH_HELMET          = "ACH_HELMET";
        public const string ACH_CHIP            = "ACH_CHIP";
        public const string ACH_ZHIGULI         = "ACH_ZHIGULI";
        public const string ACH_BUKHANKA        = "ACH_BUKHANKA";
        public const string ACH_BUKHANKA_67M    = "ACH_BUKHANKA_67M";
        public const string ACH_FIRST_KILL      = "ACH_FIRST_KILL";
        public const string ACH_GUN_FOUND       = "ACH_GUN_FOUND";
        public const string ACH_SEMKI           = "ACH_SEMKI";
        public const string ACH_RADIO           = "ACH_RADIO";
        public const string ACH_HORN_67         = "ACH_HORN_67";
        public const string ACH_RACE            = "ACH_RACE";
        public const string ACH_DRONE_HUNTER    = "ACH_DRONE_HUNTER";

        /// <summary>
        /// Lists all 16 achievement IDs declared above, each once, in declaration order.
        /// </summary>
        public static readonly string[] AllAchievements = new[]
        {
            ACH_CASE_STARTED, ACH_CASE_CLOSED, ACH_CASE_CLOSED_ALT, ACH_ALL_DRONES, ACH_HELMET,
            ACH_CHIP, ACH_ZHIGULI, ACH_BUKHANKA, ACH_BUKHANKA_67M, ACH_FIRST_KILL, ACH_GUN_FOUND,
            ACH_SEMKI, ACH_RADIO, ACH_HORN_67, ACH_RACE, ACH_DRONE_HUNTER
        };

        /// <summary>
        /// Maps an ID to its title in the current language; an unknown ID comes back unchanged as
        /// its own title.
        /// </summary>
        public static string AchievementTitle(string id)
        {
            switch (id)
            {
                case ACH_CASE_STARTED:    return T("Дело открыто", "Case Opened");
                case ACH_CASE_CLOSED:     return T("Дело закрыто", "Case Closed");
                case ACH_CASE_CLOSED_ALT: return T("Цифровое правосудие", "Digital Justice");
                case ACH_ALL_DRONES:      return T("Коллекционер дронов", "Drone Collector");
                case ACH_HELMET:          return T("Защитная оболочка", "Protective Shell");
                case ACH_CHIP:            return T("Чип и не пили", "Chip In");
                case ACH_ZHIGULI:         return T("Кибер-жигули", "Cyber Zhiguli");
                case ACH_BUKHANKA:        return T("Буханка летит!", "Bukhanka Takes Off!");
                case ACH_BUKHANKA_67M:    return T("Высота 67", "Altitude 67");
                case ACH_FIRST_KILL:      return T("Самооборона", "Self-Defense");
                case ACH_GUN_FOUND:       return T("Вооружён и опасен", "Armed and Dangerous");
                case ACH_SEMKI:           return T("Семки есть?", "Got Semki?");
                case ACH_RADIO:           return T("Меломан City 67", "City 67 Melomane");
                case ACH_HORN_67:         return T("6-7!", "6-7!");
                case ACH_RACE:            return T("Гонщик City 67", "City 67 Racer");
                case ACH_DRONE_HUNTER:    return T("Охотник на дронов", "Drone Hunter");
                default: return id;
            }
        }

        /// <summary>RU / EN based on game language setting.</summary>
        public static string T(string ru, string en)
        {
            // Language 0 picks the Russian text; any other value picks English.
            return langue_setting.langue == 0 ? ru : en;
        }

        public const string PlayerTag = "Player";

        public static bool IsGameScene(string sceneName)
        {
            // Exact, case-sensitive match against the two scene names; every other scene counts as
            // non-game.
            return sceneName == "NewController" || sceneName == "NewController_sun";
        }

        public static GameObject FindPlayer()
        {
            // Passing true also finds a PlayerController on an inactive object; Unity's bool test
            // then yields null when none exists or it was destroyed.
            var pc = UnityEngine.Object.FindObjectOfType<PlayerController>(true);
            return pc ? pc.gameObject : null;
        }
    }

    // ---------------------------------------------------------------
    // Enemy base (damageable, optionally shoots projectiles)
    // ---------------------------------------------------------------
    public abstract class Cp67EnemyBase : MonoBehaviour
    {
        /// <summary>
        /// Current health is its own field, not derived from maxHealth, so code that changes one
        /// should set both, as the guard does.
        /// </summary>
        public float maxHealth = 50f;
        public float health = 50f;
        public float detectRange = 25f;
        public float attackRange = 18f;
        public float damagePerShot = 8f;
        public float fireInterval = 1.2f;
        /// <summary>
        /// Set in the inspector or by TakeDamage; the drone chases and fires only while it is true.
        /// </summary>
        public bool aggressive;

        protected Transform _player;
        protected AudioSource _audio;
        protected float _nextFire;
        /// <summary>
        /// Set once in Die; it blocks further damage and stops the subclasses' Update logic during
        /// the short destroy delay.
        /// </summary>
        protected bool _dead;

        /// <summary>
        /// Shared by all enemies and refreshed from the value Cp67Achievements.Bump returns each
        /// time any enemy, guards included, dies.
        /// </summary>
        static int _totalDroneKills;

        protected virtual void Start()
        {
            var p = Symetia.FindPlayer();
            if (p != null) _player = p.transform;
            // Each enemy gets its own 3D AudioSource that fades linearly to silence at 60 m; shots
            // and the drone hum both play through it.
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
            _audio.spatialBlend = 1f;
            _audio.maxDistance = 60f;
            _audio.rolloffMode = AudioRolloffMode.Linear;
        }

        protected bool PlayerValid
        {
            // An inactive player counts as absent, so enemies neither chase nor shoot while it is
            // hidden.
            get { return _player != null && _player.gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// Any hit makes the enemy aggressive even if it survives; health isn't clamped and may
        /// fall below zero, and the first hit reaching zero or below calls Die once.
        /// </summary>
        public virtual void TakeDamage(float dmg)
        {
            if (_dead) return;
            health -= dmg;
            aggressive = true;
            if (health <= 0f) Die();
        }

        protected virtual void Die()
        {
            _dead = true;
            // achievements
            if (!Cp67Achievements.IsUnlocked(Symetia.ACH_FIRST_KILL)) Cp67Achievements.Unlock(Symetia.ACH_FIRST_KILL);
            // Every enemy subclass counts here because Die lives in the base; from the 10th kill
            // on, DRONE_HUNTER is unlocked.
            _totalDroneKills = Cp67Achievements.Bump("drone_kills", 1);
            if (_totalDroneKills >= 10) Cp67Achievements.Unlock(Symetia.ACH_DRONE_HUNTER);

            var boom = Resources.Load<AudioClip>("SYMETIA/SFX/explosion_drone");
            if (boom) AudioSource.PlayClipAtPoint(boom, transform.position, 0.9f);
            // Two separate random draws: 30% medkit; otherwise a second draw splits the remaining
            // 70% evenly, 35% semki and 35% energy ammo.
            var dropKind = UnityEngine.Random.value < 0.3f ? Cp67Pickup.Kind.Medkit
                : UnityEngine.Random.value < 0.5f ? Cp67Pickup.Kind.Semki : Cp67Pickup.Kind.EnergyAmmo;
            Cp67Pickup.Spawn(dropKind, transform.position + Vector3.up * 0.5f, "", "");
            if (Cp67SideMissions.Instance != null) Cp67SideMissions.Instance.OnEnemyKilled(this);
            // The 0.05 s delay gives the object a brief moment before removal, after the pickup,
            // sound and mission callback have already been issued.
            Destroy(gameObject, 0.05f);
        }

        protected void ShootAtPlayer(Vector3 muzzlePos)
        {
            // Called every frame by subclasses; the _nextFire gate limits bolts to one per
            // fireInterval, 1.2 s by default.
            if (!PlayerValid || Time.time < _nextFire) return;
            _nextFire = Time.time + fireInterval;
            var shotSfx = Resources.Load<AudioClip>("SYMETIA/SFX/shot_energy_enemy");
            if (shotSfx) _audio.PlayOneShot(shotSfx, 0.6f);
            // Aims 1.2 m above the player's origin; passing this object as owner lets the bolt
            // pass through the shooter's own colliders.
            Cp67Projectile.Spawn(muzzlePos, (_player.position + Vector3.up * 1.2f - muzzlePos).normalized,
                damagePerShot, this.gameObject);
        }
    }

    // ---------------------------------------------------------------
    // Surveillance drone: hovers, patrols, shoots when player is close
    // ---------------------------------------------------------------
    public class Cp67EnemyDrone : Cp67EnemyBase
    {
        /// <summary>
        /// Left at zero, it is replaced by the spawn position in Start.
        /// </summary>
        public Vector3 patrolCenter;
        public float patrolRadius = 12f;
        public float hoverHeight = 6f;
        public float speed = 7f;

        Vector3 _patrolTarget;
        float _retargetAt;
        Light _eye;
        AudioClip _humClip;

        protected override void Start()
        {
            base.Start();
            if (patrolCenter == Vector3.zero) patrolCenter = transform.position;
            // Must come after patrolCenter is settled, since targets are drawn around it.
            PickPatrolTarget();
            // eye light
            var eyeGo = new GameObject("Eye");
            eyeGo.transform.SetParent(transform, false);
            eyeGo.transform.localPosition = Vector3.down * 0.2f;
            _eye = eyeGo.AddComponent<Light>();
            _eye.type = LightType.Spot;
            _eye.spotAngle = 40f;
            _eye.range = 18f;
            _eye.intensity = 2.2f;
            _eye.color = aggressive ? Color.red : new Color(0.3f, 0.9f, 1f);
            eyeGo.transform.localRotation = Quaternion.Euler(90f, 0, 0);
            // hum loop
            _humClip = Resources.Load<AudioClip>("SYMETIA/SFX/drone_hum_loop");
            if (_humClip)
            {
                _audio.clip = _humClip;
                _audio.loop = true;
                _audio.volume = 0.5f;
                _audio.Play();
            }
        }

        /// <summary>
        /// Chooses a point in a disc of patrolRadius around the centre at hoverHeight ±1.5 m; with
        /// the defaults 12 and 6 that is up to 12 m sideways and 4.5–7.5 m up, kept for 4–8 s.
        /// </summary>
        void PickPatrolTarget()
        {
            var rnd = UnityEngine.Random.insideUnitCircle * patrolRadius;
            _patrolTarget = patrolCenter + new Vector3(rnd.x, hoverHeight + UnityEngine.Random.Range(-1.5f, 1.5f), rnd.y);
            _retargetAt = Time.time + UnityEngine.Random.Range(4f, 8f);
        }

        void Update()
        {
            // Stops all movement and firing once dead; the eye colour below is refreshed every
            // frame so it turns red as soon as damage sets aggressive.
            if (_dead) return;
            // update eye color
            _eye.color = aggressive ? Color.red : new Color(0.3f, 0.9f, 1f);
            Vector3 goal = _patrolTarget;

            bool chasing = false;
            if (PlayerValid)
            {
                float dist = Vector3.Distance(transform.position, _player.position);
                // With the default detectRange of 25 the drone chases within 40 m, hovering 0.7 ×
                // 6 = 4.2 m above the player.
                if (aggressive && dist < detectRange * 1.6f)
                {
                    goal = _player.position + Vector3.up * (hoverHeight * 0.7f);
                    chasing = true;
                    if (dist < attackRange)
                    {
                        var muzzle = transform.position + Vector3.down * 0.3f;
                        // Fires only if the first non-trigger collider along this ray, which runs
                        // 0.5 m past the aim point, belongs to the player; walls and other objects
                        // block the shot.
                        var dir = (_player.position + Vector3.up * 1.2f - muzzle);
                        // line of sight check
                        if (Physics.Raycast(muzzle, dir.normalized, out var hit, dir.magnitude + 0.5f, ~0, QueryTriggerInteraction.Ignore)
                            && hit.collider.GetComponentInParent<PlayerController>() != null)
                        {
                            ShootAtPlayer(muzzle);
                        }
                    }
                }
            }
            // While chasing, the patrol target stays fixed; a new one is picked only after its
            // time runs out outside a chase.
            if (!chasing && Time.time > _retargetAt) PickPatrolTarget();

            // fly toward goal
            Vector3 delta = (goal - transform.position);
            float step = speed * (chasing ? 1.4f : 1f) * Time.deltaTime;
            // ClampMagnitude keeps each frame's move at most speed × deltaTime (7 m/s, or 9.8 m/s
            // when chasing) and never past the goal.
            transform.position += Vector3.ClampMagnitude(delta, step);
            // face movement direction
            if (delta.sqrMagnitude > 0.04f)
            {
                // Turns only in the horizontal plane, and only when more than 0.2 m from the goal,
                // so a hovering drone doesn't spin on tiny deltas.
                var rot = Quaternion.LookRotation(new Vector3(delta.x, 0f, delta.z).normalized, Vector3.up);
                transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 3f);
            }
            // gentle bob
            transform.position += Vector3.up * (Mathf.Sin(Time.time * 2.3f + GetInstanceID()) * 0.006f);
        }
    }

    // ---------------------------------------------------------------
    // Ground guard: walks to the player and shoots
    // ---------------------------------------------------------------
    public class Cp67EnemyGuard : Cp67EnemyBase
    {
        public float speed = 4f;
        CharacterController _cc;
        Animator _anim;

        protected override void Start()
        {
            base.Start();
            // Overrides both health fields to 80 after base setup, whatever the inspector says,
            // and starts out aggressive.
            maxHealth = health = 80f;
            aggressive = true;
            _cc = GetComponent<CharacterController>();
            // When the prefab has no controller, adds one 1.8 m tall and centred at 0.9 m, so its
            // bottom sits at the transform's origin.
            if (_cc == null)
            {
                _cc = gameObject.AddComponent<CharacterController>();
                _cc.height = 1.8f;
                _cc.center = Vector3.up * 0.9f;
                _cc.radius = 0.35f;
            }
            _anim = GetComponentInChildren<Animator>();
        }

        void Update()
        {
            if (_dead || !PlayerValid) return;
            float dist = Vector3.Distance(transform.position, _player.position);
            // With the default detectRange of 25, a guard farther than 50 m stays idle.
            if (dist > detectRange * 2f) return;
            Vector3 to = _player.position - transform.position;
            to.y = 0f;
            // Walks until within 0.7 × attackRange (12.6 m by default) and fires within
            // attackRange (18 m), so between those distances it walks and fires at once; unlike
            // the drone it casts no line-of-sight ray.
            if (dist > attackRange * 0.7f)
            {
                // SimpleMove takes metres per second and applies gravity itself, so no deltaTime
                // is needed; zeroing to.y keeps the guard from tilting toward a higher player.
                _cc.SimpleMove(to.normalized * speed);
                if (_anim) _anim.SetFloat("Speed", 1f);
            }
            else if (_anim) _anim.SetFloat("Speed", 0f);
            if (to.sqrMagnitude > 0.1f)
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(to.normalized, Vector3.up), Time.deltaTime * 5f);
            if (dist < attackRange)
            {
                // The muzzle sits 1.4 m up and 0.4 m ahead of the guard.
                Vector3 muzzle = transform.position + Vector3.up * 1.4f + transform.forward * 0.4f;
                ShootAtPlayer(muzzle);
            }
        }
    }
}
