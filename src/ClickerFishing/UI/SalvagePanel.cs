/*
 * Salvages the tool in a grid slot. OpenSalvagePanel remembers the slot and the item, shows the
 * refund (half the tool's last upgrade cost) and opens the popup. Confirming refunds that half,
 * destroys the contraption, builds a fresh tool of the item's type in the same slot and charges
 * its base cost.
 */
using UnityEngine;
using TMPro;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class SalvagePanel : Popup
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI refundText;
        public TextMeshProUGUI description1;
        public TextMeshProUGUI description2;

        GridSlot gridSlotToHandle;
        InventoryItem itemToHandle;

        public override void Close()
        {
            if (!this.gameObject.activeInHierarchy)
                return;

            base.Close();
            gridSlotToHandle = null;
            itemToHandle = null;
            gameObject.SetActive(false);
            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonClose, false);
        }

        /// <summary>
        /// Open on its own leaves the slot and item unset, and Close clears them, so
        /// OnSalvagePressed works only after OpenSalvagePanel.
        /// </summary>
        public override void Open()
        {
            if (this.gameObject.activeInHierarchy)
                return;

            base.Open();
            gameObject.SetActive(true);
            title.text = Language.Get("Salvage_Title");
            description1.text = Language.Get("Salvage_Description_1");
            description2.text = Language.Get("Salvage_Description_2");
        }

        public void OpenSalvagePanel(GridSlot gridSlot, InventoryItem item)
        {
            gridSlotToHandle = gridSlot;
            itemToHandle = item;
            // UpdateInfo reads the slot's tool, so the slot is stored before it runs.
            UpdateInfo();
            Open();
        }

        public void OnSalvagePressed()
        {

            // With a last upgrade cost of 300, 150 fish are refunded, and then the new tool's
            // baseCost is taken off.
            var tool = gridSlotToHandle.tool;

            Globals.Instance.GameManager.AddFish(tool.LastUpgradeCost / 2);
            gridSlotToHandle.DestroyContraption();

            ToolBase createdtool = Globals.Instance.Player.ContraptionManager.CreateTool(itemToHandle.toolType, gridSlotToHandle, null);
            Globals.Instance.GridManager.PlaceContraptionToSlot(gridSlotToHandle, createdtool);
            Globals.Instance.GameManager.DecreaseFishCollected(createdtool.baseCost);
            // Close comes last because it clears gridSlotToHandle and itemToHandle, which every
            // step above reads.
            Close();

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.Salvage, false);
        }

        void UpdateInfo()
        {
            decimal fishAmount = gridSlotToHandle.tool.LastUpgradeCost / 2;
            refundText.text = string.Format("<sprite=\"iconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(fishAmount));

        }
    }
}
