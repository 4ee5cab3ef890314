/*
 * Base chest. Awake sets the disappear timer and moves the chest sprite to the level's spawn
 * point: on levels 3 and 4 it drops from 10 units above with a tilt, and elsewhere it rises over 2
 * s with a delayed sound and then starts a curve animation. Open plays a fanfare and marks the
 * chest opened, Expire spawns a smoke cloud, and OnDestroy reports the chest finished. The timer,
 * loading and click hooks do nothing here and are left for subclasses.
 */
using UnityEngine;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using ClickerFishing.Audio;
using UnityEngine.Events;

namespace ClickerFishing
{
    public class Chest : MonoBehaviour
    {
        public enum ChestType { Null, Cheap, Timed, Ad }

        public ChestType chestType;
        public float timeUntilDisappearing;
        [SerializeField] protected SpriteRenderer maskRenderer;
        [SerializeField] protected Sprite[] waterMasks;
        [SerializeField] protected Transform chestSpriteTransform;
        [SerializeField] protected Transform smokeCloudEffectPrefab;


        protected bool _runTimer;
        protected float _timer;

        protected Tween emergeTween;
        protected bool opened;

        protected virtual void Awake()
        {
            _timer = timeUntilDisappearing;

            int levelIndex = Globals.Instance.LevelManager.currentLevel;
            if (levelIndex == 3 || levelIndex == 4)
            {
                chestSpriteTransform.position = Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint.position + new Vector3(0f, 10f, 0f);
                Sequence sequence = DOTween.Sequence();
                sequence.Append(chestSpriteTransform.DOMove(Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint.position, 0.5f).SetEase(Ease.OutSine));
                sequence.Join(transform.DORotate(new Vector3(0f, 0f, -7f), 0.15f).SetDelay(-0.2f).SetDelay(0.45f));
                sequence.Play();
            }
            else
            {
                // Counted in the tween's update callback so the appear sound plays once, about 0.6
                // s into the rise.
                float audioTimer = 0f;
                bool audioPlayed = false;
                emergeTween = chestSpriteTransform.DOMove(Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint.position, 2f).SetEase(Ease.OutBack).OnUpdate(() =>
                {
                    audioTimer += Time.deltaTime;

                    if(audioPlayed == false && audioTimer > 0.6f)
                    {
                        audioPlayed = true;
                        var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                        audio.gameObject.SetActive(true);
                        Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.ChestAppear);
                    }
                }).OnComplete(() => chestSpriteTransform.GetComponent<SimpleCurveAnimation>().StartAnimation());
            }
        }

        protected virtual void OnDestroy()
        {
            // Runs on every destroy, so each path that removes a chest reports it finished.
            Globals.Instance.EventManager.ChestFinished();
        }

        public virtual void Close()
        {
            opened = false;
        }

        public virtual void Open()
        {
            var audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audio.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audio, AudioManager.SFXType.Fanfare);
            opened = true;
        }

        public virtual void RewardsClaimed() { }
        public virtual void Expire()
        {
            // Only the smoke effect; removing the chest is left to subclasses such as CheapChest.
            Instantiate(smokeCloudEffectPrefab, transform.position, Quaternion.identity);
        }

        public virtual void AdvanceTimer(float amount)
        {

        }

        public virtual void Load()
        {

        }

        public virtual void OnMouseDown()
        {
        }
    }
}
