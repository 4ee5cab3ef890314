/*
 * Plays and mutes the game's audio: sound effects with random clip and pitch, per-view music and
 * ambiance, and rain layers taken from the current lake's config. Camera view changes go through
 * ChangeMusic, ChangeAmbiance and ChangeRainAudio, which route through the PlayAudio overloads
 * onto the music, ambiance, rain and raindrop sources. Two mute flags gate playback and volume.
 * ToggleMusic and ToggleSound save them to settingsData, while MuteAllAudio and its MuteSound and
 * MuteMusic helpers mute only for a while, and the Resume methods bring back the saved choice.
 * Init applies the saved settings.
 */
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Systems;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ClickerFishing.Audio
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Supplies per-type clip settings through GetConfig, plus the shared musicVolume and
        /// ambianceVolume levels that every unmute and fade-in restores.
        /// </summary>
        public AudioConfigs configs;
        public AudioSource musicSource;
        public AudioSource ambianceSource;
        public AudioSource rainSource;
        public AudioSource raindropSource;
        public delegate void MusicMuteToggled(bool muted);
        /// <summary>
        /// Raised with the new music flag by ToggleMusic, MuteMusic and ResumeMusic; nothing is
        /// raised when sound muting changes.
        /// </summary>
        public event MusicMuteToggled MusicMuteToggledEvent;
        /// <summary>
        /// Live mute flags; while MuteAllAudio is in effect they can differ from the saved
        /// settings, which ResumeSound and ResumeMusic copy back.
        /// </summary>
        private bool _musicMuted;
        private bool _soundMuted;

        public bool MusicMuted
        {
            get => _musicMuted;
            set => _musicMuted = value;
        }
        public bool SoundMuted
        {
            get => _soundMuted;
            set => _soundMuted = value;
        }
        public enum MusicType
        {
            Null,
            Main,
            Tools,
            Perks,
        }

        public enum SFXType
        {
            Null,
            ShopOpen,
            ShopPurchase,
            ButtonOpen,
            ButtonClose,
            LakeChange,
            BigFishComplete,
            ToolSelect,
            ToolPickup,
            ToolPlace,
            PerkUpgrade,
            PerkMaxed,
            LandSelect,
            GoldSelect,
            LandRemove,
            GoldRemove,
            GoldFishGained,
            BigFishCatch,
            BigFishEscape,
            TransitionMainFromTools,
            TransitionPerkFromMain,
            TransitionMainFromPerk,
            TransitionToolsFromMain,
            RainStart,
            FishSense,
            ToolPlaceError,
            ToolPlaceSwap,
            Tap,
            Firework,
            BigFishTap,
            BigFishCreaking,
            Timeskip,
            Fanfare,
            Salvage,
            Ascension,
            ChestAppear,
            TapEventStarted,
            BossBaitCaught,
            Scrolling,
        }
        
        public enum AmbianceType
        {
            Null,
            Main,
            Tools,
            Perks,
            Rain,
            RainUnderwater,
            Raindrops,
        }

        /// <summary>
        /// Call once at startup: LoadData flips each flag from its default false, so a second call
        /// while muted would toggle it back off and save that.
        /// </summary>
        public void Init()
        {
            LoadData();
        }

        #region Base

        /// <summary>
        /// Sound effects are blocked up front by the sound flag, so muting them needs no volume
        /// change on the passed source.
        /// </summary>
        public void PlayAudio(AudioSource source, SFXType clipType, bool overrideLoop = false)
        {
            if (_soundMuted || source == null)
                return;
            
            // The source may be reused between calls, so loop and pitch are reset before this
            // clip's settings are applied.
            source.loop = false;
            source.pitch = 1f;
            var config = configs.GetConfig(clipType);
            // Random.Range with ints excludes the upper bound, so a config with three clips picks
            // index 0, 1 or 2; with none the error is logged and the source plays the clip it
            // already holds.
            if (config.clips.Length > 0)
                source.clip = config.clips[Random.Range(0, config.clips.Length)];
            else
                Debug.LogError("AudioConfig is missing audio clips: " + clipType);
            
            if (config.pitchVariation)
                source.pitch = Random.Range(config.minPitch, config.maxPitch);
            source.volume = _soundMuted ? 0f : config.volume;
            // overrideLoop can only turn looping on; it never cancels a config that already loops.
            if (config.looping || overrideLoop)
                source.loop = true;
            source.Play();
        }

        /// <summary>
        /// Ambiance and rain count as sound, so their volume follows the sound flag, but playback
        /// still starts while muted, at volume 0.
        /// </summary>
        public void PlayAudio(AudioSource source, AudioClip ambianceAudio)
        {
            if (source == null)
                return;

            source.clip = ambianceAudio;
            source.volume = _soundMuted ? 0f : configs.ambianceVolume;
            source.Play();
        }

        public void PlayAudio(AudioSource source, MusicType clipType, bool preservePlayTime = false)
        {
            if (source == null)
                return;

            float pausedTime = 0f;
            // The position is read from the clip being replaced, so switching away from Main music
            // at 42.5 s starts the Perks clip at 42.5 s too; without the flag the new clip starts
            // from zero.
            if (preservePlayTime)
                pausedTime = source.time;
            var config = configs.GetConfig(clipType);
            source.clip = config.clip;
            source.time = pausedTime;
            source.volume = _musicMuted ? 0f : configs.musicVolume;
            source.Play();
        }

        #endregion

        #region Methods for Changing Audio
        /// <summary>
        /// currentLake is 1-based, so lake 1 reads lakes[0]. Only the main view uses the lake's own
        /// ambiance; the other two views share clips from configs, and any other view leaves the
        /// current ambiance playing.
        /// </summary>
        public void ChangeAmbiance(CameraMovement.View currentView)
        {
            var lake = Globals.Instance.LevelManager.configs.lakes[Globals.Instance.GridManager.currentLake - 1];
            switch (currentView)
            {
                case CameraMovement.View.Main:
                    PlayAudio(ambianceSource, lake.ambianceAudio);
                    break;
                case CameraMovement.View.Upgrades:
                    PlayAudio(ambianceSource, configs.GetConfig(AmbianceType.Perks).clip);
                    break;
                case CameraMovement.View.Contraptions:
                    PlayAudio(ambianceSource, configs.GetConfig(AmbianceType.Tools).clip);
                    break;
            }
        }

        /// <summary>
        /// A rain layer plays only when the lake has a clip for the view and the rain event is
        /// active or forcePlay is set; otherwise the source is stopped so rain from the previous
        /// view does not carry over. The lake is picked by the 1-based level index.
        /// </summary>
        public void ChangeRainAudio(CameraMovement.View currentView, bool forcePlay = false)
        {
            var lake = Globals.Instance.LevelManager.configs.lakes[Globals.Instance.LevelManager.currentLevel - 1];
            switch (currentView)
            {
                case CameraMovement.View.Main:
                    if (lake.rainAudio != null && (Globals.Instance.EventManager.rainEvent.IsActive || forcePlay))
                        PlayAudio(rainSource, lake.rainAudio);
                    else
                        rainSource.Stop();
                    if (lake.rainDropsAudio != null && (Globals.Instance.EventManager.rainEvent.IsActive || forcePlay))
                        PlayAudio(raindropSource, lake.rainDropsAudio);
                    else
                        raindropSource.Stop();
                    break;
                case CameraMovement.View.Upgrades:
                    if (lake.rainPerksAudio != null && (Globals.Instance.EventManager.rainEvent.IsActive || forcePlay))
                        PlayAudio(rainSource, lake.rainPerksAudio);
                    else
                        rainSource.Stop();
                    // Raindrops belong only to the main view, so they stop on the other views.
                    raindropSource.Stop();
                    break;
                case CameraMovement.View.Contraptions:
                    if (lake.rainToolsAudio != null && (Globals.Instance.EventManager.rainEvent.IsActive || forcePlay))
                        PlayAudio(rainSource, lake.rainToolsAudio);
                    else
                        rainSource.Stop();
                    raindropSource.Stop();
                    break;
            }
        }


        /// <summary>
        /// Each view has its own track, and passing true keeps the playback position across view
        /// switches.
        /// </summary>
        public void ChangeMusic(CameraMovement.View currentView)
        {
            var lake = Globals.Instance.LevelManager.configs.lakes[Globals.Instance.GridManager.currentLake - 1];
            switch (currentView)
            {
                case CameraMovement.View.Main:
                    PlayAudio(musicSource, MusicType.Main, true);
                    break;
                case CameraMovement.View.Upgrades:
                    PlayAudio(musicSource, MusicType.Perks, true);
                    break;
                case CameraMovement.View.Contraptions:
                    PlayAudio(musicSource, MusicType.Tools, true);
                    break;
            }
        }

        /// <summary>
        /// Run as a coroutine. It lowers both sources by 0.01 per frame until neither is above
        /// zero, so a volume of 0.5 takes about 50 frames, then pauses them for pauseDuration
        /// seconds of scaled time.
        /// </summary>
        public IEnumerator PauseMusicAndAmbiance(float pauseDuration)
        {
            while (ambianceSource.volume > 0 || musicSource.volume > 0)
            {
                ambianceSource.volume -= 0.01f;
                musicSource.volume -= 0.01f;
                yield return null;
            }

            ambianceSource.Pause();
            musicSource.Pause();

            yield return new WaitForSeconds(pauseDuration);

            // Playback resumes even when muted; the fade-in is skipped in that case, so a muted
            // source stays at volume 0.
            ambianceSource.Play();
            musicSource.Play();

            if (!_musicMuted)
                StartCoroutine(ResumeMusicRoutine());
            if (!_soundMuted)
                StartCoroutine(ResumeAmbianceRoutine());
        }

        /// <summary>
        /// Clamping stops the last step from overshooting, so the loop ends exactly at musicVolume;
        /// fading from 0 to a target of 0.6 takes 60 frames.
        /// </summary>
        private IEnumerator ResumeMusicRoutine()
        {
            while (musicSource.volume < configs.musicVolume)
            {
                musicSource.volume += 0.01f;
                musicSource.volume = Mathf.Clamp(musicSource.volume, 0, configs.musicVolume);
                yield return null;
            }
        }

        /// <summary>
        /// Same fade-in as the music, capped at ambianceVolume.
        /// </summary>
        private IEnumerator ResumeAmbianceRoutine()
        {
            while (ambianceSource.volume < configs.ambianceVolume)
            {
                ambianceSource.volume += 0.01f;
                ambianceSource.volume = Mathf.Clamp(ambianceSource.volume, 0, configs.ambianceVolume);
                yield return null;
            }
        }
        #endregion

        #region Setters
        /// <summary>
        /// Flips the music flag, saves it to settingsData and notifies listeners before the volume
        /// is set.
        /// </summary>
        public void ToggleMusic()
        {
            _musicMuted = !_musicMuted;
            Global.Instance.CurrentGameData.settingsData.musicMuted = _musicMuted;
            MusicMuteToggledEvent?.Invoke(_musicMuted);
            if (_musicMuted)
            {
                musicSource.volume = 0;
            }
            else
            {
                musicSource.volume = configs.musicVolume;
            }
        }
        
        /// <summary>
        /// No event is raised here, and the rain, ambiance and raindrop volumes follow the flag,
        /// while effects are silenced by the flag check in PlayAudio.
        /// </summary>
        public void ToggleSound()
        {
            _soundMuted = !_soundMuted;
            Global.Instance.CurrentGameData.settingsData.soundMuted = _soundMuted;
            if (_soundMuted)
            {
                rainSource.volume = 0;
                ambianceSource.volume = 0;
                raindropSource.volume = 0;
            }
            else
            {
                rainSource.volume = configs.ambianceVolume;
                ambianceSource.volume = configs.ambianceVolume;
                raindropSource.volume = configs.ambianceVolume;
            }
        }
        
        /// <summary>
        /// Mutes without changing the saved settings and subscribes AdFinished, which restores the
        /// saved state once the ad ends.
        /// </summary>
        public void MuteAllAudio()
        {
            Global.Instance.AdManager.Ads.AdFinishedEvent += AdFinished;
            MuteSound();
            MuteMusic();
        }


        /// <summary>
        /// Unsubscribes itself so that it runs once for each MuteAllAudio call.
        /// </summary>
        private void AdFinished(ShowResult result)
        {
            ResumeMusic();
            ResumeSound();
            Global.Instance.AdManager.Ads.AdFinishedEvent -= AdFinished;
        }

        /// <summary>
        /// A temporary mute: settingsData is left as it is, so ResumeSound can return to the
        /// player's own choice.
        /// </summary>
        public void MuteSound()
        {
            _soundMuted = true;
            rainSource.volume = 0;
            ambianceSource.volume = 0;
            raindropSource.volume = 0;
        }

        public void MuteMusic()
        {
            _musicMuted = true;
            MusicMuteToggledEvent?.Invoke(_musicMuted);
            musicSource.volume = 0;
        }

        /// <summary>
        /// Restores the saved preference instead of simply unmuting, so a player who had muted
        /// sound stays muted after an ad.
        /// </summary>
        public void ResumeSound()
        {
            _soundMuted = Global.Instance.CurrentGameData.settingsData.soundMuted;
            if (_soundMuted)
            {
                rainSource.volume = 0;
                ambianceSource.volume = 0;
                raindropSource.volume = 0;
            }
            else
            {
                rainSource.volume = configs.ambianceVolume;
                ambianceSource.volume = configs.ambianceVolume;
                raindropSource.volume = configs.ambianceVolume;
            }
        }

        public void ResumeMusic()
        {
            _musicMuted = Global.Instance.CurrentGameData.settingsData.musicMuted;

            MusicMuteToggledEvent?.Invoke(_musicMuted);

            if (_musicMuted)
            {
                musicSource.volume = 0;
            }
            else
            {
                musicSource.volume = configs.musicVolume;
            }
        }


        /// <summary>
        /// Applies saved mutes by toggling; ToggleMusic and ToggleSound write the same value back
        /// to settingsData, so nothing changes in storage.
        /// </summary>
        private void LoadData()
        {
            if (Global.Instance.CurrentGameData.settingsData.musicMuted)
                ToggleMusic();
            if (Global.Instance.CurrentGameData.settingsData.soundMuted)
                ToggleSound();
        }
        #endregion
    }
}
