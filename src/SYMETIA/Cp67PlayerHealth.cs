/*
 * Tracks player health in a singleton and handles hits, passive regeneration and respawning.
 * TakeDamage lowers health, records the hit time, starts a red flash and plays a hit sound, and
 * when health reaches zero Die moves the player to the home teleport point with half health.
 * Update fades the flash and, once regenDelay seconds pass without damage, regenerates regenRate
 * points per second. OnGUI draws the red full-screen overlay while the flash lasts.
 */
using EvolveGames;
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Player health with damage flash overlay, out-of-combat regen and a death respawn at home.
    /// </summary>
    public class Cp67PlayerHealth : MonoBehaviour
    {
        public static Cp67PlayerHealth Instance { get; private set; }

        public float maxHealth = 100f;
        public float health = 100f;
        public float regenDelay = 6f;
        public float regenRate = 4f;

        private float _damageFlash;
        /// <summary>
        /// Starting at -999 lets regeneration run immediately after spawn.
        /// </summary>
        private float _lastDamageTime = -999f;
        private AudioSource _audio;
        private AudioClip _hitClip;
        private bool _dead;

        private void Awake()
        {
            // The last instance to run Awake becomes Instance.
            Instance = this;
            _audio = gameObject.AddComponent<AudioSource>();
            _audio.playOnAwake = false;
            _audio.spatialBlend = 0f;
            _hitClip = Resources.Load<AudioClip>("SYMETIA/SFX/hit_damage");
        }

        public void TakeDamage(float dmg)
        {
            if (_dead) return;
            health -= dmg;
            _lastDamageTime = Time.time;
            _damageFlash = 0.6f;
            if (_hitClip) _audio.PlayOneShot(_hitClip, 0.7f);
            // Example: at 100 health, four 30-point hits give -20, which is clamped to 0, and Die
            // then restores 50.
            if (health <= 0f)
            {
                health = 0f;
                Die();
            }
        }

        public void Heal(float amount)
        {
            health = Mathf.Min(maxHealth, health + amount);
        }

        private void Die()
        {
            _dead = true;
            var spawn = FindObjectOfType<teleport_to_home>(true);
            if (spawn != null && spawn.teleport_mission != null)
            {
                var cc = GetComponent<CharacterController>();
                // The CharacterController is disabled around the move because an enabled
                // controller would override a direct position change.
                if (cc) cc.enabled = false;
                transform.position = spawn.teleport_mission.transform.position + Vector3.up * 1.2f;
                if (cc) cc.enabled = true;
            }
            // Half health is restored even if no spawn point was found, in which case the player
            // stays where they died.
            health = maxHealth * 0.5f;
            _dead = false;
            Cp67Hud.Notify(Symetia.T("Вы очнулись дома... Дроны City 67 не оставляют свидетелей.", "You woke up at home... City 67 drones leave no witnesses."), 4);
        }

        private void Update()
        {
            // The flash starts at 0.6 and reaches 0 after 0.6 s. Regeneration from 50 to 100 at 4
            // per second takes 12.5 s after the 6 s delay.
            if (_damageFlash > 0f) _damageFlash -= Time.deltaTime;
            // simple regen out of combat
            if (health < maxHealth && Time.time - _lastDamageTime > regenDelay)
                health = Mathf.Min(maxHealth, health + regenRate * Time.deltaTime);
        }

        private void OnGUI()
        {
            if (_damageFlash > 0f)
            {
                // The overlay alpha peaks at 0.6 × 0.45 = 0.27 and fades linearly.
                GUI.color = new Color(0.8f, 0f, 0f, _damageFlash * 0.45f);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
                // GUI.color is reset so later OnGUI drawing is not tinted red.
                GUI.color = Color.white;
            }
        }
    }
}
