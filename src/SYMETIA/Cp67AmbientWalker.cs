using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Simple living pedestrian: wanders around its spawn point, turns toward the
    /// direction of travel and sticks to the ground. Not pathfinding —
    /// just enough life on the sidewalks.
    /// </summary>
    public class Cp67AmbientWalker : MonoBehaviour
    {
        /// <summary>
        /// Units per second.
        /// </summary>
        public float speed = 1.4f;
        public float wanderRadius = 12f;

        /// <summary>
        /// The wander centre is fixed at the spawn position, so walkers never drift beyond
        /// wanderRadius of it.
        /// </summary>
        private Vector3 _center, _target;
        private Animation _anim;

        void Start()
        {
            _center = transform.position;
            _anim = GetComponentInChildren<Animation>();
            if (_anim != null && _anim.clip != null)
            {
                _anim.wrapMode = WrapMode.Loop;
                _anim.Play();
            }
            PickTarget();
        }

        private void PickTarget()
        {
            Vector2 r = Random.insideUnitCircle * wanderRadius;
            _target = _center + new Vector3(r.x, 0f, r.y);
        }

        void Update()
        {
            Vector3 toTarget = _target - transform.position;
            toTarget.y = 0f;
            // Within 0.6 units of the target a new one is chosen, so it never orbits a point it
            // cannot hit exactly.
            if (toTarget.magnitude < 0.6f) { PickTarget(); return; }
            Vector3 dir = toTarget.normalized;
            transform.position += dir * speed * Time.deltaTime;
            // Turn rate scales with frame time, easing toward the travel direction rather than
            // snapping.
            transform.rotation = Quaternion.Slerp(transform.rotation,
                Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * 4f);
            // stay on the ground
            if (Physics.Raycast(transform.position + Vector3.up * 1.5f, Vector3.down,
                out RaycastHit h, 4f, ~0, QueryTriggerInteraction.Ignore))
                transform.position = new Vector3(transform.position.x, h.point.y, transform.position.z);
        }
    }
}
