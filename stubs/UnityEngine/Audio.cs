// Stand-in for Unity's core engine (UnityEngine): AudioSource and AudioClip, silent, keeping their state.
using System;

namespace UnityEngine
{
    // A clip without sound: a name and a length in seconds.
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    // Playing lasts the clip's length in real time, and at least into the next frame, or until Stop/Pause when looping.
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [NonSerialized] int startFrame;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }

        public bool isPlaying => playing && (loop || Time.frameCount <= startFrame + 1 || Time.unscaledTime < startTime + (clip?.length ?? 0) - time);

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
            startFrame = Time.frameCount;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        public void Pause() => playing = false;
        public void UnPause() => playing = true;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        void OnDisable() => playing = false;
    }
}
