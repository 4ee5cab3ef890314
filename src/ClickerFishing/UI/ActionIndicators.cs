/*
 * Holds scene references to the perk upgrade panel and the grid manager, with no behaviour of its
 * own.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ActionIndicators : MonoBehaviour
    {
        public UpgradeViewPanel perkPanel;
        public GridManager gridManager;
    }
}
