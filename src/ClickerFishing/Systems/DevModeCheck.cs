/*
 * Component with an empty Awake; GameStateInGame only checks for an active GameObject named
 * DevModeCheck.
 */
using UnityEngine;

namespace ClickerFishing.Systems
{
    public class DevModeCheck : MonoBehaviour
    {
        private void Awake()
        {
        }
    }
}
