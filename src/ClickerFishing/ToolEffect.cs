using UnityEngine;

namespace ClickerFishing
{
    /// <summary>
    /// Tags a pooled effect object with the tool type it belongs to, so the pool can hand out
    /// effects by tool.
    /// </summary>
    public class ToolEffect : MonoBehaviour
    {
        #region Variables
        public ToolBase.Tool type;
        #endregion
    }
}
