/*
 * Runs the lake-selection map popup: it shows the player's current lake, lets one lake button be
 * selected at a time with an info popup for it, and asks for confirmation before changing lake.
 * Open places the player marker on the current level's button and scrolls the map to it with a
 * tween. Close clears the selection, the info popup and the confirmation, then raises
 * WorldMapOpenedEvent with false. WorldMapButton instances call LakeButtonPressed, and
 * ConfirmPressed hands the chosen level to the grid manager; Init hooks grid events so the main
 * panel's lake button pulses once enough slots are cleared.
 */
namespace ClickerFishing
{
	using DG.Tweening;
	using ClickerFishing.Data;
	using ClickerFishing.Systems;
	using ClickerFishing.UI;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class WorldMap : Popup
	{
		/// <summary>
		/// Raised with true at the end of Open and with false at the end of Close.
		/// </summary>
		public event WorldMapOpened WorldMapOpenedEvent;
		public delegate void WorldMapOpened(bool opened);

        [SerializeField]
		private Image playerImage;
		[SerializeField]
		private Transform lakeInfoPopupPrefab;
		[SerializeField]
		private WorldMapButton[] levelButtons;
		[SerializeField]
		private Transform baseTransform;
		[SerializeField]
		private Transform _confirmationPopup;
		[SerializeField]
		private TextMeshProUGUI _confirmationDescription;

		public RectTransform container;
		public ScrollRect scrollRect;
		public Transform selectionImage;

        /// <summary>
        /// The single lake info popup instance, replaced when a different lake is chosen.
        /// </summary>
        private WorldMapLakePopup _activeLakePopup;
		private WorldMapButton _selectedButton;

		/// <summary>
		/// Kept so that a new centering can kill one that is still running.
		/// </summary>
		private Tween centerTween;

		/// <summary>
		/// Call this once; each call adds another subscription to both grid events.
		/// </summary>
		public void Init()
		{
			Globals.Instance.GridManager.SlotClearedEvent += UpdateNotification;
			Globals.Instance.GridManager.LakeChangedEvent += UpdateNotification;
		}

		/// <summary>
		/// The int parameter only matches the event signatures. The pulse shows when no more
		/// cleared slots are needed to move, and hides otherwise.
		/// </summary>
		public void UpdateNotification(int unused = 0)
		{
			if(Globals.Instance.GridManager.SlotsRequiredToMove <= 0)
			{
				// Passing true finds the pulse even while it is inactive.
				UIManager.Instance.mainPanel.lakeButton.GetComponentInChildren<SimplePulse>(true).Show();
			}
			else
			{
				UIManager.Instance.mainPanel.lakeButton.GetComponentInChildren<SimplePulse>(true).Hide();
			}
		}

		public override void Close()
		{
			if(this._selectedButton != null)
			{
				this._selectedButton.SwapSprite(false);
				this.selectionImage.gameObject.SetActive(false);
                this._selectedButton = null;
			}

			if(this._activeLakePopup != null)
			{
				this._activeLakePopup.Close();
			}

			if(this._confirmationPopup.gameObject.activeInHierarchy)
			{
				this._confirmationPopup.gameObject.SetActive(false);
			}

			base.Close();

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonClose);

			this.gameObject.SetActive(false);

			if (this.WorldMapOpenedEvent != null)
			{
				this.WorldMapOpenedEvent(false);
			}
		}

		public override void Open()
		{
			base.Open();

			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonOpen);

			// Levels are 1-based and levelButtons is indexed from zero, so level 3 uses element 2.
			this.playerImage.transform.position = this.levelButtons[Globals.Instance.LevelManager.currentLevel - 1].transform.position;
			
			this.gameObject.SetActive(true);
			this.CenterOnPlayer();
			
			if (this.WorldMapOpenedEvent != null) 
			{
				this.WorldMapOpenedEvent(true);
			}
		}

		private void CenterOnPlayer()
		{
			// Scrolling is off during the tween so that dragging cannot fight it; it is turned
			// back on when the tween ends or when no move is needed.
			this.scrollRect.enabled = false;
			if (centerTween != null)
			{
				centerTween.Kill();
			}

			RectTransform rt = this.levelButtons[Globals.Instance.LevelManager.currentLevel - 1].GetComponent<RectTransform>();
			// The target scroll is the button's distance from the top less 550, clamped to
			// 0..3100: y = -1200 gives 650, y = -300 gives 0, and y = -4000 gives 3100.
			Vector3 posOffset = new Vector3(0, Mathf.Abs(rt.anchoredPosition.y), 0);
			posOffset -= new Vector3(0, 550, 0);
			posOffset = new Vector3(0, Mathf.Clamp(posOffset.y, 0, 3100), 0);

			// No tween starts when the map is already in place, so scrolling has to be re-enabled
			// here.
			if(this.container.anchoredPosition.y == posOffset.y)
			{
				this.scrollRect.enabled = true;
				return;
			}

			centerTween = container.DOAnchorPos(posOffset, 0.5f).OnComplete(() =>
			{
				this.scrollRect.enabled = true;
				this.centerTween = null;
			});
		}

		private void CancelCenterOnPlayer()
		{
		}

		public void LakeButtonPressed(int level)
		{
			// Only one button shows as selected: the previous one is cleared before this one is
			// stored.
			if (this._selectedButton != null)
			{
				this._selectedButton.SwapSprite(false);
				this.selectionImage.gameObject.SetActive(false);
			}

			this.selectionImage.gameObject.SetActive(true);
			this._selectedButton = this.levelButtons[level - 1];

			if (this._activeLakePopup != null)
			{
				// Pressing the lake whose popup is already open keeps that popup.
				if (this._activeLakePopup.level == level)
				{
					return;
				}

				this._activeLakePopup.Close();
			}

			this._activeLakePopup = Instantiate(this.lakeInfoPopupPrefab, this.baseTransform, false).GetComponent<WorldMapLakePopup>();
            this._activeLakePopup.Initialize(level, this);
		}

		public void ChangeLakeButtonPressed()
		{
			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonOpen);

			// The warning text adds one part per event that would be lost: the boss part, the
			// timed-chest part, or both joined by the and text.
			if (Globals.Instance.EventManager.BossEventActive && Globals.Instance.EventManager.currentActiveChest is TimedChest)
			{
				this._confirmationDescription.text = Language.Get("Map_ChangeLevel_Description2")
					+ " " + Language.Get("Map_ChangeLevel_Description2_1")
					+ " " + Language.Get("Map_ChangeLevel_Description2_2")
					+ " " + Language.Get("Map_ChangeLevel_Description2_And")
					+ " " + Language.Get("Map_ChangeLevel_Description2_3");
			}
			else if (Globals.Instance.EventManager.BossEventActive)
			{
				this._confirmationDescription.text = Language.Get("Map_ChangeLevel_Description2")
					+ " " + Language.Get("Map_ChangeLevel_Description2_1")
					+ " " + Language.Get("Map_ChangeLevel_Description2_2");

			}
			else if (Globals.Instance.EventManager.currentActiveChest is TimedChest)
			{
				this._confirmationDescription.text = Language.Get("Map_ChangeLevel_Description2")
					+ " " + Language.Get("Map_ChangeLevel_Description2_1")
					+ " " + Language.Get("Map_ChangeLevel_Description2_3");
			}
			else
			{
				this._confirmationDescription.text = Language.Get("Map_ChangeLevel_Description2");
			}

			this._confirmationPopup.gameObject.SetActive(true);
		}

		public void ConfirmPressed()
		{
			// Reads the level before Close, which clears _selectedButton; a selection must exist
			// when this is pressed.
			Globals.Instance.GridManager.ChangeLakePressed(this._selectedButton.Level);
			this.Close();
		}

		public void ClosePopupPressed()
		{
			AudioSource audio = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			audio.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(audio, Audio.AudioManager.SFXType.ButtonClose);
			
			// Hides only the confirmation; the map and the selection remain.
			this._confirmationPopup.gameObject.SetActive(false);
		}
	}
}
