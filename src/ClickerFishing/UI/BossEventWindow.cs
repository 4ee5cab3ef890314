/*
 * Shows and hides a popup window, playing the open or close button sound from an audio source
 * taken from the shared pool and activated before playback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ClickerFishing.UI
{
    public class BossEventWindow : Popup
    {
        public override void Close()
        {
            base.Close();
            // The sound plays on a pooled source, not on this window, whose own object is
            // deactivated just after.
            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonClose, false);
            gameObject.SetActive(false);
        }

        public override void Open()
        {
            base.Open();
            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, Audio.AudioManager.SFXType.ButtonOpen, false);
            gameObject.SetActive(true);
        }
    }
}
