/*
 * Base for one tutorial step. Subclasses set state, stateName and tutorialView in Start before
 * calling base.Start, which finds the parent TutorialManager and subscribes to camera view events.
 * Subclasses set stateCompleted, and Update then raises TutorialStateCompletedEvent for the
 * manager to advance. GetFingerStartingPos waits one frame and replays HandleViewChanged for the
 * current view, so each step can place the finger for where the camera already is. OnDisable
 * closes the text box, unsubscribes, and hides both fingers.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
	public class TutorialState : MonoBehaviour
	{
		public delegate void TutorialStateCompleted();

		public string stateName = string.Empty;
		public TutorialManager.TutorialStateType state;
		public CameraMovement.View tutorialView;

		/// <summary>
		/// This event gets fired if the tutorial state is complete and we need to move to the next state
		/// </summary>
		public event TutorialStateCompleted TutorialStateCompletedEvent;
		public TutorialPopup TextBox => tutorialTextBox;

		protected bool stateCompleted;
		protected TutorialManager tutorialManager;
		protected TutorialPopup tutorialTextBox;
		protected string titleLocalizationKey;
		protected string messageLocalizationKey;

		protected virtual void Start()
		{
			tutorialManager = GetComponentInParent<TutorialManager>();
			Globals.Instance.CameraMovement.ViewChangedEvent += HandleViewChanged;
			Globals.Instance.CameraMovement.ViewChangingEvent += HandleViewChanging;
		}

		protected virtual void HandleViewChanging(CameraMovement.View newView)
		{
			// Any camera move hides the finger; HandleViewChanged places it again once the move
			// ends.
			tutorialManager.fingerSprite.Hide();
		}

		protected virtual void HandleViewChanged(CameraMovement.View newView)
		{

		}

		protected virtual IEnumerator GetFingerStartingPos(CameraMovement.View newView)
		{
			// The one-frame wait lets the finger and other components finish their own Start
			// before the step positions it.
			yield return null;
			HandleViewChanged(newView);
		}

		protected virtual void OnDisable()
		{
			if (tutorialTextBox != null)
				tutorialTextBox.Close();

			// Skips unsubscribing when UIManager is already gone, for example during teardown.
			if (UIManager.Instance != null)
			{
				UIManager.Instance.camMovement.ViewChangedEvent -= HandleViewChanged;
				Globals.Instance.CameraMovement.ViewChangingEvent -= HandleViewChanging;
			}

			if (tutorialManager != null)
			{
				tutorialManager.fingerSprite.Hide();
				tutorialManager.secondaryFingerSprite.gameObject.SetActive(false);
			}
		}

		protected virtual void Update()
		{
			// The event is raised on every frame while stateCompleted is true; nothing here clears
			// the flag.
			if (stateCompleted && TutorialStateCompletedEvent != null)
			{
				TutorialStateCompletedEvent.Invoke();
			}
		}

		public virtual bool TextBoxActive()
		{

			// Only a TutorialTextBox counts as active; other TutorialPopup kinds return false.
			if (tutorialTextBox != null && tutorialTextBox is TutorialTextBox)
			{
				return tutorialTextBox.gameObject.activeInHierarchy;
			}
			return false;
		}

		public virtual bool HasMessage()
		{
			if (tutorialTextBox != null)
			{
				return true;
			}
			return false;
		}

		public virtual void UpdateText()
		{
			// Requires tutorialTextBox to be set; HasMessage reports whether it is.
			TextBox.UpdateText(messageLocalizationKey, titleLocalizationKey);
		}
	}
}
