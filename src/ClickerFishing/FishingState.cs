/*
 * Player state for fishing: it names itself and resolves the player through State.Start, and
 * unlike the other states it sets no animState value.
 */
using UnityEngine;

namespace ClickerFishing
{
    public class FishingState : State
    {
        protected override void Start()
        {
            stateName = "Fishing";
            stateType = PlayerStateManager.StateType.Fishing;
            base.Start();
        }

        private void Update()
        {
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
