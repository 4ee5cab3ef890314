/*
 * Retirement panel that shows the current and next multiplier and starts an ascension once the
 * lake requirement is met. Open and Close each play a sound and raise PanelOpenedEvent with true
 * or false. Both are guarded by the panel's active state, so each fires once per change. Open
 * chooses between the locked overlay and the new multiplier display based on the highest lake
 * reached this ascension, then fills every label with translated text.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ClickerFishing.UI
{
	public class AscensionPanel : Popup
	{
		public Transform lockedOverlay;
		public Transform confirmationPopup;
		public TextMeshProUGUI requirementText;
		public TextMeshProUGUI multiplierText;
		public TextMeshProUGUI currentMultiplierTextOpen;
		public TextMeshProUGUI currentMultiplierTextClosed;

		public TextMeshProUGUI titleText;
		public TextMeshProUGUI cantAscendDescription1Text;
		public TextMeshProUGUI cantAscendDescription2Text;
		public TextMeshProUGUI cantAscendButtonText;
		public TextMeshProUGUI canAscendDescription1Text;
		public TextMeshProUGUI canAscendDescription2Text;
		public TextMeshProUGUI canAscendButtonText;

		public delegate void PanelOpened(bool opened);

		public event PanelOpened PanelOpenedEvent;

		public override void Close()
		{
			// Returning early when already hidden keeps the close sound and the false event from
			// firing twice.
			if (gameObject.activeInHierarchy == false)
			{
				return;
			}

			base.Close();

			if (PanelOpenedEvent != null)
			{
				PanelOpenedEvent.Invoke(false);
			}

			AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			source.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose, false);

			lockedOverlay.gameObject.SetActive(false);
			confirmationPopup.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

		public override void Open()
		{
			// Returning early when already shown keeps the open sound and the true event from
			// firing twice.
			if (gameObject.activeInHierarchy == true)
			{
				return;
			}

			base.Open();

			if (PanelOpenedEvent != null)
			{
				PanelOpenedEvent.Invoke(true);
			}

			AudioSource source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			source.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen, false);

			gameObject.SetActive(true);

			// The Fishpocalypse perk multiplier is divided out of the ascension multiplier and the
			// result is floored at 1, so "#.##" always has a leading digit: 2.5 shows as "x2.5"
			// and 0.8 as "x1".
			currentMultiplierTextOpen.text = "x" + (Mathf.Max(1, Globals.Instance.GameManager.AscensionMultiplier / Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse))).ToString("#.##");

			if (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension < Globals.Instance.Ascension.lakeRequirement)
			{
				lockedOverlay.gameObject.SetActive(true);
				currentMultiplierTextClosed.text = "x" + (Mathf.Max(1, Globals.Instance.GameManager.AscensionMultiplier / Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse))).ToString("#.##");
				requirementText.text = string.Format("Reach Lake {0} to unlock Retirement.", Globals.Instance.Ascension.lakeRequirement);
			}
			else
			{
				// A new multiplier of 0.25 shows as "25%".
				multiplierText.text = string.Format("{0}%", Globals.Instance.Ascension.CalculateNewAscensionMultiplier() * 100);
			}

			// Translation
			titleText.text = Language.Get("Retire_Title");
			cantAscendDescription1Text.text = Language.Get("Retire_Requirement");
			cantAscendDescription2Text.text = Language.Get("Retire_Multiplier");
			cantAscendButtonText.text = Language.Get("Retire_Button_02");
			canAscendDescription1Text.text = Language.Get("Retire_Description");
			// The description text holds <NEWLINE> markers, which are swapped here for line
			// breaks.
			canAscendDescription1Text.text = canAscendDescription1Text.text.Replace("<NEWLINE>", "\n");
			canAscendDescription2Text.text = Language.Get("Retire_Multiplier");
			canAscendButtonText.text = Language.Get("Retire_Button_01");
		}

		public void AscensionPressed()
		{
			// The requirement is checked again here, so pressing while locked only logs a message.
			if (Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension >= Globals.Instance.Ascension.lakeRequirement)
			{
				Globals.Instance.Ascension.BeginAscension();
				Close();
			}
			else
			{
				Debug.Log("Need to progress further to ascend.");
			}
		}

		public void OpenConfirmation()
		{
			// Close hides this confirmation again.
			confirmationPopup.gameObject.SetActive(true);
		}
	}
}
