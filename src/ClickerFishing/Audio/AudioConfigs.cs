using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClickerFishing.Audio
{
    /// <summary>
    /// Clips and volumes for AudioManager, looked up by type.
    /// </summary>
    [CreateAssetMenu(fileName = "AudioConfigs", menuName = "Create/AudioConfigs", order = -1)]
    public class AudioConfigs : ScriptableObject
    {
        [Serializable]
        public class SFXConfig
        {
            public AudioManager.SFXType type;
            /// <summary>
            /// One clip is picked at random per play.
            /// </summary>
            public AudioClip[] clips = new AudioClip[0];
            public float volume = 1f;
            public bool looping;
            public bool pitchVariation;
            public float minPitch = 1f;
            public float maxPitch = 1f;
        }

        [Serializable]
        public struct MusicConfig
        {
            public AudioManager.MusicType type;
            public AudioClip clip;
        }

        [Serializable]
        public struct AmbianceConfig
        {
            public AudioManager.AmbianceType type;
            public AudioClip clip;
        }

        public float musicVolume = 1f;
        public float ambianceVolume = 1f;

        public List<SFXConfig> sfx;
        public List<MusicConfig> music;
        public List<AmbianceConfig> ambiance;

        /// <summary>
        /// An unknown type logs an error and returns a config without clips.
        /// </summary>
        public SFXConfig GetConfig(AudioManager.SFXType type)
        {
            foreach (var config in sfx)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("AudioConfigs: No SFX config with type: " + type + " found!");
            return new SFXConfig();
        }

        /// <summary>
        /// An unknown type logs an error and returns a config with a null clip.
        /// </summary>
        public MusicConfig GetConfig(AudioManager.MusicType type)
        {
            foreach (var config in music)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("AudioConfigs: No music config with type: " + type + " found!");
            return new MusicConfig();
        }

        public AmbianceConfig GetConfig(AudioManager.AmbianceType type)
        {
            foreach (var config in ambiance)
            {
                if (config.type == type)
                    return config;
            }

            Debug.LogError("AudioConfigs: No ambiance config with type: " + type + " found!");
            return new AmbianceConfig();
        }
    }
}
