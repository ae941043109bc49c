// Stand-ins for UnityEngine.AudioSource and AudioClip (Unity 4): silent; a source "plays" its clip for the
// clip's length in game time, or until Stop when looping or when the clip has no length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length; // seconds (read-only in Unity; set by the scene here)
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public void Play() { playing = clip; startTime = Time.time; }
        public void Stop() { playing = false; }
        public bool isPlaying { get { return playing && clip && (loop || clip.length <= 0f || Time.time < startTime + clip.length); } }
    }
}
