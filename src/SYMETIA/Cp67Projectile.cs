/*
 * Moves a small glowing bolt in a straight line and detects hits itself: Spawn builds the bolt,
 * and each frame Update ray-casts the distance it is about to travel plus 0.1 m. A hit on anything
 * outside the owner's hierarchy ends the bolt, damaging the player only when the hit collider sits
 * under a PlayerController.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Simple glowing bolt with manual raycast-per-frame collision detection (no Rigidbody needed).
    /// </summary>
    public class Cp67Projectile : MonoBehaviour
    {
        Vector3 _dir;
        float _speed = 28f;
        float _damage;
        GameObject _owner;
        /// <summary>
        /// At 28 m/s, 4 seconds of life gives a reach of about 112 m.
        /// </summary>
        float _life = 4f;

        public static void Spawn(Vector3 pos, Vector3 dir, float damage, GameObject owner)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The sphere's collider is removed so the bolt's own raycast and other physics queries
            // don't hit it.
            Destroy(go.GetComponent<Collider>());
            go.name = "SYMETIA_Bolt";
            go.transform.position = pos;
            go.transform.localScale = Vector3.one * 0.15f;
            go.GetComponent<MeshRenderer>().sharedMaterial = Cp67Util.EmissiveMaterial(new Color(1f, 0.25f, 0.15f));
            var l = go.AddComponent<Light>();
            l.type = LightType.Point; l.color = new Color(1f, 0.3f, 0.15f); l.range = 4f; l.intensity = 1.6f;
            var p = go.AddComponent<Cp67Projectile>();
            p._dir = dir; p._damage = damage; p._owner = owner;
        }

        void Update()
        {
            _life -= Time.deltaTime;
            if (_life <= 0f) { Destroy(gameObject); return; }
            float step = _speed * Time.deltaTime;
            if (Physics.Raycast(transform.position, _dir, out var hit, step + 0.1f, ~0, QueryTriggerInteraction.Ignore))
            {
                // Hits on the shooter are skipped and the bolt flies on; if the owner is gone,
                // every hit counts.
                if (_owner == null || !hit.collider.transform.IsChildOf(_owner.transform))
                {
                    var pc = hit.collider.GetComponentInParent<EvolveGames.PlayerController>();
                    if (pc != null && Cp67PlayerHealth.Instance != null) Cp67PlayerHealth.Instance.TakeDamage(_damage);
                    Destroy(gameObject);
                    return;
                }
            }
            transform.position += _dir * step;
        }
    }
}
