// Stand-in for the engine's animation components (UnityEngine): Animator, Animation and avatars
// keep their values as set; GetBoneTransform finds the descendant named after the bone when the
// avatar is human. Not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, Spine = 7,
        Head = 10, LeftUpperArm = 13, RightUpperArm, LeftLowerArm, RightLowerArm
    }
    public class Avatar : Object
    {
        public bool isHuman;
    }
    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { }
    public enum WrapMode { Loop = 2 }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public Avatar avatar;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool isHuman => avatar != null && avatar.isHuman;
        public void SetFloat(string n, float v) => _params[n] = v;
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
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
    }
}
