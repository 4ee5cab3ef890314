/*
 * Player state for idling: it names itself, lets State.Start find the animator, then sets
 * animState to 0.
 */
namespace ClickerFishing
{
    public class IdleState : State
    {
        protected override void Start()
        {
            stateName = "Idle";
            stateType = PlayerStateManager.StateType.Idle;
            base.Start();
            playerAnimator.SetInteger("animState", 0);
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
