// Stand-in for the engine's animation components (UnityEngine): Animator, Animation and avatars
// keep their values as set; GetBoneTransform finds the descendant named after the bone when the
// avatar is human. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest,
        Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm,
        LeftHand, RightHand, LastBone = 55
    }
    public class Avatar : Object
    {
        public bool isHuman;
        public bool isValid = true;
    }
    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length; public WrapMode wrapMode; }
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public Avatar avatar;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public bool isHuman => avatar != null && avatar.isHuman;
        public void SetFloat(string n, float v) => _params[n] = v;
        public float GetFloat(string n) => _params.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetBool(string n, bool v) => _params[n] = v;
        public bool GetBool(string n) => _params.TryGetValue(n, out var v) && (bool)v;
        public void SetInteger(string n, int v) => _params[n] = v;
        public int GetInteger(string n) => _params.TryGetValue(n, out var v) ? (int)v : 0;
        public void SetTrigger(string n) => _params[n] = true;
        public void ResetTrigger(string n) => _params.Remove(n);
        public void Play(string state) { _params["state"] = state; }
        public void Rebind() { }
        public Transform GetBoneTransform(HumanBodyBones bone)
        {
            if (!isHuman) return null;
            return FindDeep(transform, bone.ToString());
        }
        static Transform FindDeep(Transform t, string n)
        {
            foreach (Transform c in t)
            {
                if (c.name == n) return c;
                var r = FindDeep(c, n);
                if (r != null) return r;
            }
            return null;
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}
