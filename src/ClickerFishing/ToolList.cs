using UnityEngine;
using System.Collections.Generic;

namespace ClickerFishing
{
    /// <summary>
    /// Asset holding the contraption and tackle templates.
    /// </summary>
    [System.Serializable]
    public class ToolList : ScriptableObject
    {
        #region Variables
        public List<ContraptionBase> contraptionList;
        public List<FishingTackleBase> fishingTackleList;
        #endregion
    }
}
