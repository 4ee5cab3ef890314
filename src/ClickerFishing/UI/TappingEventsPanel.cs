/*
 * Drives the popup for the manual tapping event: it opens and closes with sounds, launches the
 * event, and shows a countdown bar until the event is ready again. UpdateProgressBar is fed from
 * outside with the time left and its full span. ToggleTappingEventButton flips the launch button
 * between usable and locked.
 */
namespace ClickerFishing.UI
{
	using ClickerFishing.Systems;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class TappingEventsPanel : Popup
	{
		public Image progressBar;
		public Button launchEventButton;
		public TextMeshProUGUI timerText;
		public TextMeshProUGUI title;
		public TextMeshProUGUI description1;
		public TextMeshProUGUI description3;
		public TextMeshProUGUI buttonText;

        public override void Close()
		{
			if (!this.gameObject.activeInHierarchy)
			{
				return;
			}

			base.Close();

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonClose);

			this.gameObject.SetActive(false);
		}
		
        public override void Open()
		{
			if (this.gameObject.activeInHierarchy)
			{
				return;
			}

			// The labels are localized on every open, after the object is made active.
			base.Open();
			this.gameObject.SetActive(true);

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonOpen);

			this.title.text = Language.Get("TapEvent_Title");
			this.description1.text = Language.Get("TapEvent_Next");
			this.description3.text = Language.Get("TapEvent_Description");
			this.buttonText.text = Language.Get("TapEvent_Launch");
		}

		public void LaunchEventPressed()
		{
			// Starts the event with the Null type, then closes the panel.
			Globals.Instance.EventManager.ActivateTappingEvent(EventManager.TappingEventType.Null);

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonOpen);

			this.Close();
		}

		public void ToggleTappingEventButton()
		{
			// This flips the state rather than setting it, so callers must pair their calls to
			// keep the button in step.
			this.launchEventButton.interactable = !this.launchEventButton.interactable;
		}

		public void UpdateProgressBar(float progress, float cap)
		{
			// The bar fills as the remaining time drops: 30 of 120 seconds left gives 0.75. At
			// zero or less, the ready text replaces the clock.
			this.progressBar.fillAmount = 1 - progress / cap;
			if(progress > 0)
			{
				this.timerText.text = "<sprite=\"iconsUI\" name=\"clock\">" + NumberFormatter.FormatTimeLeft(progress, 3);
			}
			else
			{
				this.timerText.text = Language.Get("TapEvent_Ready");
			}
		}
	}
}
