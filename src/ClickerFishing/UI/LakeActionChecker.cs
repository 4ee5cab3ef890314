/*
 * Every checkInterval seconds, it recomputes whether grid tiles and tool upgrades are affordable
 * and shows or hides two notification markers to match. The tile flag combines a purchase check, a
 * gold slot that is ready to break, and a scan for remaining Land slots. The upgrade flag is true
 * when any player tool costs no more than the fish collected.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class LakeActionChecker : MonoBehaviour
    {
        public Transform notification;
        public Transform upgradeNotification;
        public GridManager gridManager;
        public ToolManager toolManager;
        public float checkInterval = 2f;

        private float _eventTime;
        private bool tilesAvailable;
        private bool upgradesAvailable;

        void Awake()
        {
            // Starting the timer at Awake delays the first check until checkInterval seconds have
            // passed.
            _eventTime = Time.time;
        }

        void Update()
        {
            if (Time.time - _eventTime >= checkInterval)
            {
                CheckTiles();
                CheckTools();
                UpdateIndicator();
                
                _eventTime = Time.time;
            }
        }
        
        private void CheckTiles()
        {
            tilesAvailable = false;
            // Buying a water slot counts only while the lake still needs slots and the next slot's
            // price is within the fish collected.
            if (gridManager.SlotsRequiredToMove > 0 && gridManager.NewWaterSlotPrice <= Globals.Instance.GameManager.GetFishCollected())
            {
                tilesAvailable = true;
            }

            if (gridManager.GoldSlotSetToClear != null && gridManager.GoldSlotSetToClear.ReadyToBreak)
            {
                tilesAvailable = true;
            }

            bool landSlotsFound = false;
            GridSlot tileToClear;

            GridSlot[,] slots = gridManager.slots;
            int width = slots.GetLength(0);
            int height = slots.GetLength(1);
            
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    tileToClear = slots[i, j];
                    if (tileToClear.type == GridManager.SlotType.Land)
                    {
                        landSlotsFound = true;
                        break;
                    }
                }
            }

            //Make sure we don't say tiles are available when there are not that many slots left
            if (!landSlotsFound && gridManager.GoldSlotSetToClear != null && !gridManager.GoldSlotSetToClear.ReadyToBreak)
            {
                tilesAvailable = false;
            }
        }

        private void CheckTools()
        {
            upgradesAvailable = false;
            foreach (ToolBase currentTool in toolManager.playerTools)
            {
                if (currentTool.CurrentCost <= Globals.Instance.GameManager.GetFishCollected())
                {
                    upgradesAvailable = true;
                    break;
                }
            }
        }

        private void UpdateIndicator()
        {
            if (tilesAvailable)
            {
                // The tile marker is faded through SimplePulse, while the upgrade marker below is
                // toggled by activating its GameObject.
                notification.GetComponent<SimplePulse>().Show();
            }
            else
            {
                notification.GetComponent<SimplePulse>().Hide();
            }

            upgradeNotification.gameObject.SetActive(upgradesAvailable);
        }
    }
}
