/*
 * Player state for the big-catch pose: it names itself, lets State.Start find the player's
 * animator, then sets animState to 3.
 */
using UnityEngine;

namespace ClickerFishing
{
    /// <summary>
    /// The big-catch player state.
    /// </summary>
    public class BigFishState : State
    {
        protected override void Start()
        {
            stateName = "BigFish";
            stateType = PlayerStateManager.StateType.BigFish;
            base.Start();
            playerAnimator.SetInteger("animState", 3);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
