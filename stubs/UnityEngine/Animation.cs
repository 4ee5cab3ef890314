// Stand-in for Unity's core engine (UnityEngine): Animator, AnimationCurve and ParticleSystem keeping their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        /// <summary>
        /// Compares with the bare state name only, whereas Unity's IsName also accepts the
        /// layer-qualified path such as "Base Layer.Run".
        /// </summary>
        public bool IsName(string name) => this.name == name;
    }

    // Plays nothing: remembers the last state played and the parameters set.
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();

        public float speed { get; set; } = 1;
        public string currentStateName { get; private set; } = "";
        public IReadOnlyDictionary<string, int> integers => ints;

        public void Play(string stateName) => currentStateName = stateName;
        public void Play(string stateName, int layer) => currentStateName = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => currentStateName = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = currentStateName };

        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        /// <summary>
        /// A trigger stays set until ResetTrigger is called, whereas Unity also clears it when a
        /// transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public bool IsTriggerSet(string name) => triggers.Contains(name);
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Linear between keys; an empty curve gives t back.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => Linear(timeStart, valueStart, timeEnd, valueEnd);
        public int length => keys.Length;

        /// <summary>
        /// Interpolates linearly between the sorted keys and ignores tangents, unlike Unity's
        /// curves, so EaseInOut here gives a straight line rather than one smoothed at both ends.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return time;
            }
            Keyframe[] k = keys.OrderBy(x => x.time).ToArray();
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    return Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
                }
            }
            return k[k.Length - 1].value;
        }
    }

    // No particles: playing from activation (playOnAwake) for duration seconds, or until Stop when looping.
    public class ParticleSystem : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 5;

        public bool isPlaying => playing && (loop || Time.time < startTime + duration);
        public bool isStopped => !isPlaying;

        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored here, whereas Unity also plays the child particle systems.
        /// </summary>
        public void Play(bool withChildren)
        {
            playing = true;
            startTime = Time.time;
        }
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => playing = false;
        public void Clear() { }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void OnDisable() => playing = false;
    }
}
