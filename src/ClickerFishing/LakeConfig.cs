/*
 * A ScriptableObject asset that lists lakes. GetLakeConfig scans the whole list and returns the
 * last lake whose level matches, or null when none does.
 */
namespace ClickerFishing
{
    using UnityEngine;
    using System.Collections.Generic;

    [CreateAssetMenu(fileName = "New Lake Config", menuName = "Create/NewLakeConfig", order = 2)]
    public class LakeConfig : ScriptableObject
    {
        public List<Lake> lakes;

        public Lake GetLakeConfig(int level)
        {
            Lake match = null;

            foreach(Lake lake in lakes)
            {
                if(lake.level == level)
                {
                    match = lake;
                }
            }

            return match;
        }
    }
}
