// Stand-ins for UnityEngine.Animation, AnimationClip, WrapMode and Animator (Unity 4): nothing moves; an
// Animation plays its clip for the clip's length in game time (or until Stop when looping); an Animator keeps its parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length; // seconds (read-only in Unity; set by the scene here)
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        [NonSerialized] AnimationClip playing;
        [NonSerialized] float startTime;

        public bool Play()
        {
            if (!clip) return false;
            playing = clip;
            startTime = Time.time;
            return true;
        }
        public void Stop() { playing = null; }
        public bool isPlaying { get { return playing && (wrapMode == WrapMode.Loop || Time.time < startTime + playing.length); } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetTrigger(string name) { bools[name] = true; } // stays set: there is no state machine to use it
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }
}
