/*
 * Confirms moving to the next lake. Open shows the current multiplier and fills the translated
 * labels. When slots are still required, or the lake index has reached 12, it also shows a locked
 * overlay with the reason. OnYesPressed repeats that same test before withdrawing investments,
 * resetting the investing graph, asking the grid manager to change lake and closing. Listeners on
 * PanelOpenedEvent learn when the panel opens or closes.
 */
using UnityEngine;
using TMPro;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class LakeConfirmationPanel : Popup
    {
        public delegate void PanelOpened(bool opened);
        /// <summary>
        /// Raised with true on opening and false on closing; the null checks allow it to have no
        /// subscribers.
        /// </summary>
        public event PanelOpened PanelOpenedEvent;

        public Transform lockedOverlay;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI availableDescription;
        public TextMeshProUGUI requirementText;
        public TextMeshProUGUI multiplierTextOpen;
        public TextMeshProUGUI multiplierTextOpenDescription;
        public TextMeshProUGUI multiplierTextClosedDescription;
        public TextMeshProUGUI multiplierTextClosed;
        public TextMeshProUGUI buttonText;
        public TextMeshProUGUI moveNextButtonText;
        public Transform moveButton;

        /// <summary>
        /// A hidden panel ignores the call. The locked overlay is hidden on every close, so each
        /// Open starts from the unlocked view and turns the overlay on again only if it is still
        /// needed.
        /// </summary>
        public override void Close()
        {
            if (!this.gameObject.activeInHierarchy)
                return;

            base.Close();
            if (PanelOpenedEvent != null)
                PanelOpenedEvent(false);

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonClose, false);
            gameObject.SetActive(false);
            lockedOverlay.gameObject.SetActive(false);
        }

        public override void Open()
        {

            // Opening is refused while a lake change is under way, as well as when the panel is
            // already shown.
            if (this.gameObject.activeInHierarchy || Globals.Instance.GridManager.ChangingLake)
                return;
            base.Open();
            if (PanelOpenedEvent != null)
                PanelOpenedEvent(true);

            this.gameObject.SetActive(true);
            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);
            // The stored multiplier is a bonus, so 1 is added before display, as in the stats popup.
            multiplierTextOpen.text = "x" + (1f + Globals.Instance.GameManager.LakeMultiplier).ToString("#.##");
            // Locked when slots are still required or the index is 12 or more; when both are true
            // the final-lake message wins, since it is tested first.
            if (Globals.Instance.GridManager.SlotsRequiredToMove > 0
                || Globals.Instance.GridManager.currentLake >= 12)
            {
                lockedOverlay.gameObject.SetActive(true);
                multiplierTextClosedDescription.text = Language.Get("Nextlake_Current_Multiplier");
                multiplierTextClosed.text = "x" + (1f + Globals.Instance.GameManager.LakeMultiplier).ToString("#.##");
                if (Globals.Instance.GridManager.currentLake >= 12)
                    requirementText.text = Language.Get("Nextlake_Final");
                else
                    requirementText.text = Language.Get("Nextlake_Requirement");
            }
            titleText.text = Language.Get("Nextlake_Title");
            availableDescription.text = Language.Get("Nextlake_Description_01");
            buttonText.text = Language.Get("Nextlake_Button_03");
            moveNextButtonText.text = Language.Get("Nextlake_Button_01");
            multiplierTextOpenDescription.text = Language.Get("Nextlake_Current_Multiplier");
        }

        public void OnOpenPressed()
        {
            Open();
        }

        public void OnCancelPressed()
        {
            Close();
        }

        public void OnYesPressed()
        {
            if (Globals.Instance.GridManager.SlotsRequiredToMove <= 0 && Globals.Instance.GridManager.currentLake < 12)
            {
                // Investments are withdrawn and the graph reset before the lake change is
                // requested; the panel closes only after that request.
                Globals.Instance.Player.Investing.Withdraw();
                UIManager.Instance.investingPanel.InvestingGraph.Reset();
                Globals.Instance.GridManager.ChangeLakePressed();
                Close();
            }
        }
    }
}
