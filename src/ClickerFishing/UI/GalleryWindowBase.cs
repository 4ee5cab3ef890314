/*
 * Adds open and close behaviour to gallery windows. Each call plays a sound from a pooled
 * AudioSource and toggles the GameObject, and returns early when the window is already in the
 * target state.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class GalleryWindowBase : Popup
    {
        public TextMeshProUGUI title;
        public Transform notification;
        public Transform settingsNotification;

        public Tween navigationTween = null;

        public override void Open()
        {
            // Checked before base.Open, so a second call on an active window neither reruns it nor
            // plays the sound again.
            if (gameObject.activeInHierarchy)
                return;

            base.Open();

            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive( true );
            Globals.Instance.AudioManager.PlayAudio( source, AudioManager.SFXType.ButtonClose );

            gameObject.SetActive( true );
        }

        public override void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            base.Close();

            AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive( true );
            Globals.Instance.AudioManager.PlayAudio( source, AudioManager.SFXType.ButtonClose );

            gameObject.SetActive( false );
        }
    }
}
