// Stand-in for the Unity engine: Animator and the legacy Animation, which hold their state and parameters; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>With no controller, the current state is the one last played; parameters are held as set.</summary>
    public class Animator : Behaviour
    {
        string stateName = "";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void Play(string stateName) { this.stateName = stateName; }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public void SetTrigger(string name) { triggers.Add(name); }

        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName); }

        /// <summary>There are no transitions between states.</summary>
        public bool IsInTransition(int layerIndex) { return false; }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName) { this.stateName = stateName; }

        public bool IsName(string name) { return stateName == name; }
    }

    /// <summary>Holds its clips by name; Play only checks that the clip is there.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

        public AnimationClip GetClip(string name)
        {
            AnimationClip clip;
            return clips.TryGetValue(name, out clip) ? clip : null;
        }

        public bool Play(string animation) { return clips.ContainsKey(animation); }
    }

    public class AnimationClip : Object { }
}
