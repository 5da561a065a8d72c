/*
 * Turns an animated humanoid into a physics ragdoll at runtime. TryMakeRagdoll checks for a
 * humanoid Animator with a hips bone and disables animation. It then builds a jointed chain
 * through AddLimb and AddBone: the hips are the unjointed root, the spine and both legs connect to
 * the hips, and the head and both arms connect to the spine. Finally it pushes the hips and spine
 * with impulses. It returns false, changing nothing, when no humanoid or no hips bone is found.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Dynamic ragdoll for a humanoid: adds rigidbodies + character joints to the
    /// hips/spine/head/limb bones, disables the Animator so the physics drives the
    /// mesh, and seeds an impulse.
    /// </summary>
    public static class Cp67Ragdoll
    {
        public static bool TryMakeRagdoll(GameObject target, Vector3 impactVelocity)
        {
            var anim = target.GetComponentInChildren<Animator>();
            // The Animator may sit on the target or any child, and it must be humanoid with an
            // avatar so that bones can be looked up by HumanBodyBones.
            if (anim == null || !anim.isHuman || anim.avatar == null) return false;

            var hips = anim.GetBoneTransform(HumanBodyBones.Hips);
            var spine = anim.GetBoneTransform(HumanBodyBones.Spine);
            var head = anim.GetBoneTransform(HumanBodyBones.Head);
            var lUpper = anim.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            var rUpper = anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
            var lLower = anim.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            var rLower = anim.GetBoneTransform(HumanBodyBones.RightLowerArm);
            var lThigh = anim.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
            var rThigh = anim.GetBoneTransform(HumanBodyBones.RightUpperLeg);
            var lShin = anim.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
            var rShin = anim.GetBoneTransform(HumanBodyBones.RightLowerLeg);

            // Only the hips are required, and any other missing bone is skipped. An early return
            // here leaves the Animator enabled.
            if (hips == null) return false;

            anim.enabled = false;
            // Disable legacy Animation components too
            foreach (var a in target.GetComponentsInChildren<Animation>())
                a.enabled = false;

            var hipsRb = AddBone(hips, 12f, 0.16f, 0.30f, null);
            // Without a spine bone, spineRb falls back to the hips, so the head and arms attach
            // directly to the hips.
            var spineRb = spine != null ? AddBone(spine, 10f, 0.15f, 0.30f, hipsRb, new Vector3(1f, 0, 0), -30f, 30f) : hipsRb;
            if (head != null) AddBone(head, 4f, 0.11f, 0.22f, spineRb, new Vector3(1f, 0, 0), -40f, 40f);

            AddLimb(lUpper, lLower, spineRb, 2.5f, 0.07f);
            AddLimb(rUpper, rLower, spineRb, 2.5f, 0.07f);
            AddLimb(lThigh, lShin, hipsRb, 4.5f, 0.09f);
            AddLimb(rThigh, rShin, hipsRb, 4.5f, 0.09f);

            // Example: an impactVelocity of (2,0,0) gives the hips an impulse of (440, 900, 0).
            // The spine gets an extra 90 × impactVelocity only if it has its own body.
            hipsRb.AddForce(impactVelocity * 220f + Vector3.up * 900f, ForceMode.Impulse);
            if (spineRb != hipsRb) spineRb.AddForce(impactVelocity * 90f, ForceMode.Impulse);
            return true;
        }

        private static void AddLimb(Transform upper, Transform lower, Rigidbody parentRb, float mass, float radius)
        {
            if (upper == null) return;
            // The upper bone twists about local Z within ±60°. The lower bone twists about X from
            // -80° to 5°, so it bends mostly one way. Example arm masses are 2.5 upper and 1.75
            // lower, with radii 0.07 and 0.063.
            var rb = AddBone(upper, mass, radius, 0.35f, parentRb, new Vector3(0, 0, 1), -60f, 60f);
            if (lower != null) AddBone(lower, mass * 0.7f, radius * 0.9f, 0.32f, rb, new Vector3(1f, 0, 0), -80f, 5f);
        }

        private static Rigidbody AddBone(Transform bone, float mass, float radius, float length, Rigidbody connectTo, Vector3 axis = default, float lowLimit = -20f, float highLimit = 20f)
        {
            // An existing Rigidbody is reused, but its mass and drag are overwritten. An existing
            // Collider or CharacterJoint is left as it is.
            var rb = bone.GetComponent<Rigidbody>();
            if (rb == null) rb = bone.gameObject.AddComponent<Rigidbody>();
            rb.mass = mass;
            rb.drag = 0.3f;
            rb.angularDrag = 0.6f;

            if (bone.GetComponent<Collider>() == null)
            {
                var col = bone.gameObject.AddComponent<CapsuleCollider>();
                col.radius = radius;
                // A capsule's height must be at least its diameter; the 2.2× radius floor keeps it
                // longer than that. For the head, max(0.22, 0.242) gives 0.242.
                col.height = Mathf.Max(length, radius * 2.2f);
                col.direction = 1; // Y
                // The capsule runs from the bone origin along local +Y for the given length.
                col.center = Vector3.up * (length * 0.5f);
            }

            if (connectTo != null && bone.GetComponent<CharacterJoint>() == null)
            {
                var joint = bone.gameObject.AddComponent<CharacterJoint>();
                joint.connectedBody = connectTo;
                // default(Vector3) is the zero vector, so an unspecified axis falls back to local
                // X.
                joint.axis = axis == default ? new Vector3(1, 0, 0) : axis;
                var low = joint.lowTwistLimit; low.limit = lowLimit; joint.lowTwistLimit = low;
                var high = joint.highTwistLimit; high.limit = highLimit; joint.highTwistLimit = high;
                var s1 = joint.swing1Limit; s1.limit = 30f; joint.swing1Limit = s1;
                var s2 = joint.swing2Limit; s2.limit = 20f; joint.swing2Limit = s2;
                // Projection pulls connected bodies back when the joint drifts past its limits,
                // which prevents limbs from stretching apart.
                joint.enableProjection = true;
            }
            return rb;
        }
    }
}
