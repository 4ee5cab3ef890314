/*
 * Player state for sleeping: it names itself, lets State.Start find the animator, then sets
 * animState to 1.
 */
namespace ClickerFishing
{
    public class SleepingState : State
    {
        protected override void Start()
        {
            stateName = "Sleeping";
            stateType = PlayerStateManager.StateType.Sleeping;
            base.Start();
            playerAnimator.SetInteger("animState", 1);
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
