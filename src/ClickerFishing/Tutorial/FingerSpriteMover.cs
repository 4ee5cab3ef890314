/*
 * Drives the tutorial hand that taps, drags between two points, or bobs toward a target. Each
 * display method first calls Reset, which stops coroutines, kills the stored tween and sequence,
 * and hides the object. Then it reactivates the hand, so only one animation runs at a time.
 * Position is driven through holder, while rotation and the follow bob act on this object's own
 * transform. A popup listener raises the sorting order above the shop or lake panel during the
 * tutorial steps that need it.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
	public class FingerSpriteMover : MonoBehaviour
	{
		public enum PointingDirection
		{
			Null, Up, Down, Left, Right
		}

		/// <summary>
		/// Parent transform that receives world positions; the hand's own transform keeps local
		/// offsets and rotation.
		/// </summary>
		public Transform holder;
		public Sprite[] sprites;
		public Transform draggingObject;
		/// <summary>
		/// Gap between the hand and the target it points at, on the side opposite the pointing
		/// direction.
		/// </summary>
		public float pointingOffset = 0;
		public TextMeshProUGUI helperText;
		public Canvas helperTextCanvas;
		public Transform lakeButton;
		public Transform perkButton;
		public Transform mainButton;
		public SpriteRenderer[] handRenderers;
		public SpriteRenderer dragObjectRenderer;

		private bool _visible;
		/// <summary>
		/// Kept so that Reset can kill whichever animation is running.
		/// </summary>
		private Tween currentTween;
		private Sequence currentSequence;

		private void Start()
		{
			UIManager.Instance.ActivePopupChangedEvent += PopupOpenedOrClosed;
		}

		/// <summary>
		/// Opening a popup raises the order to 6 only when the popup type matches the current
		/// tutorial step. Closing any popup drops the order back to 4.
		/// </summary>
		private void PopupOpenedOrClosed(bool opened, Popup popup = null)
		{
			TutorialManager.TutorialStateType stateType = Globals.Instance.GameManager.TutorialManager.currentStateType;

			if (opened)
			{
				if (stateType == TutorialManager.TutorialStateType.PurchaseRain || stateType == TutorialManager.TutorialStateType.ShowRainButton)
				{
					if (popup is ShopPopup)
						ChangeSortingOrder(6);
				}
				else if (stateType == TutorialManager.TutorialStateType.ChangeLake)
				{
					if (popup is LakeConfirmationPanel)
						ChangeSortingOrder(6);
				}
			}
			else
				ChangeSortingOrder(4);
		}

		/// <summary>
		/// Order matters: the follow coroutine and tweens must stop before the transforms are
		/// zeroed, or they would move them again. The Animator is re-enabled because DragFinger
		/// turns it off.
		/// </summary>
		public void Reset()
		{
			StopAllCoroutines();
			currentTween.Kill();
			currentSequence.Kill();
			this.GetComponent<Animator>().enabled = true;
			transform.localRotation = Quaternion.identity;
			transform.localPosition = Vector3.zero;
			draggingObject.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The Animator is disabled so it cannot override the sprite swaps made by the sequence
		/// callbacks.
		/// </summary>
		public void DragFinger(Transform start, Transform target)
		{
			Reset();
			this.gameObject.SetActive(true);
			holder.position = start.position;
			this.GetComponent<Animator>().enabled = false;
			currentSequence = DOTween.Sequence();
			// Loop: snap to start and show the dragged object, wait 0.2 s, glide to the target
			// over 2 s, swap the sprite and hide the object, then hold for 0.5 s. SetLoops(-1)
			// repeats this until Reset kills it.
			currentSequence.Append(holder.DOMove(start.position, 0.1f).OnComplete(() => ChangeSprite(0, true)));
			currentSequence.Append(holder.DOMove(target.position, 2f).SetDelay(0.2f).OnComplete(() => ChangeSprite(1, false)));
			currentSequence.Append(holder.DOMove(target.position, 0.5f));
			currentSequence.SetLoops(-1);
			currentSequence.Play();
		}

		private void ChangeSprite(int index, bool showDragObject)
		{
			this.GetComponent<SpriteRenderer>().sprite = sprites[index];
			if (showDragObject)
				draggingObject.gameObject.SetActive(true);
			else
				draggingObject.gameObject.SetActive(false);
		}

		public void ShowTappingFinger(Vector3 position)
		{
			Reset();
			this.gameObject.SetActive(true);
			// animState 0 selects the tapping animation; PointAtTransform uses 1.
			this.GetComponent<Animator>().SetInteger("animState", 0);
			holder.position = position;
		}

		/// <summary>
		/// The hand is set back from the target by pointingOffset and rotated to face it. It starts
		/// a further 0.3 back and bobs 0.3 toward the target in a yoyo. Example: Down, offset 1,
		/// target at (0,0) starts at (0,1.3) and bobs to (0,1).
		/// </summary>
		public void PointAtTransform(Transform target, PointingDirection direction, bool movingTarget = false)
		{
			Reset();
			this.gameObject.SetActive(true);
			this.GetComponent<Animator>().SetInteger("animState", 1);
			Vector3 pointingPos = target.position;
			Vector3 moveAmount = Vector3.zero;

			switch (direction)
			{
				case PointingDirection.Down:
					pointingPos += new Vector3(0, pointingOffset, 0);
					moveAmount = new Vector3(0, -0.3f, 0);
					transform.localRotation = Quaternion.Euler(0, 0, 145);
					break;
				case PointingDirection.Up:
					pointingPos += new Vector3(0, -pointingOffset, 0);
					moveAmount = new Vector3(0, 0.3f, 0);
					transform.localRotation = Quaternion.Euler(0, 0, -35);
					break;
				case PointingDirection.Left:
					pointingPos += new Vector3(pointingOffset, 0, 0);
					moveAmount = new Vector3(-0.3f, 0, 0);
					transform.localRotation = Quaternion.Euler(0, 0, 55);
					break;
				case PointingDirection.Right:
					pointingPos += new Vector3(-pointingOffset, 0, 0);
					moveAmount = new Vector3(0.3f, 0, 0);
					transform.localRotation = Quaternion.Euler(0, 0, 235);
					break;
			}

			holder.position = pointingPos + moveAmount * -1;

			if (!movingTarget)
				currentTween = holder.DOBlendableMoveBy(moveAmount, 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
			else
			{
				// A moving target gets a per-frame follow instead of a fixed bob, so the
				// direction-based offset above is overwritten.
				StartCoroutine(FollowTransform(target));
			}
		}

		/// <summary>
		/// Points at the button leading to targetView. When currentView already equals targetView,
		/// nothing happens and the hand keeps its current state.
		/// </summary>
		public void PointViewButton(CameraMovement.View currentView, CameraMovement.View targetView)
		{
			switch (currentView)
			{
				case CameraMovement.View.Main:
					if (targetView == CameraMovement.View.Contraptions)
						PointAtTransform(lakeButton, PointingDirection.Down);
					else if (targetView == CameraMovement.View.Upgrades)
						PointAtTransform(perkButton, PointingDirection.Down);
					break;
				case CameraMovement.View.Contraptions:
					if (targetView == CameraMovement.View.Main)
						PointAtTransform(mainButton, PointingDirection.Down);
					else if (targetView == CameraMovement.View.Upgrades)
						PointAtTransform(perkButton, PointingDirection.Down);
					break;
				case CameraMovement.View.Upgrades:
					if (targetView == CameraMovement.View.Main)
						PointAtTransform(mainButton, PointingDirection.Down);
					else if (targetView == CameraMovement.View.Contraptions)
						PointAtTransform(lakeButton, PointingDirection.Down);
					break;
			}
		}

		/// <summary>
		/// The hand bobs 0.6 up and back in local space while holder tracks the target each frame,
		/// always pointingOffset above it with z forced to 0. It only ends when Reset stops all
		/// coroutines.
		/// </summary>
		public IEnumerator FollowTransform(Transform target)
		{
			currentTween.Kill();
			currentTween = transform.DOBlendableLocalMoveBy(new Vector3(0, 0.6f, 0), 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
			while (true)
			{
				holder.position = new Vector3(target.position.x, target.position.y + pointingOffset, 0);
				yield return null;
			}
		}

		private void ChangeSortingOrder(int order)
		{
			for (int i = 0; i < handRenderers.Length; i++)
			{
				handRenderers[i].sortingOrder = order;
			}
			// The dragged object sorts one below the hand so it draws behind it.
			dragObjectRenderer.sortingOrder = order - 1;

			helperTextCanvas.sortingOrder = order;
		}

		public void Hide()
		{
			helperText.text = string.Empty;
			Reset();
		}

		public void ShowHelperText(string text)
		{
			helperText.text = text;
		}
	}
}
