/*
 * Splash state that requests InGame from Global's GameStateManager once transitionTime seconds
 * have passed since Start.
 */
using UnityEngine;

namespace ClickerFishing.Systems.States
{
    public class GameStateSplashScreen : GameStateBase
    {
        private float _eventTime = 0f;
        public float transitionTime = 1f;

        public override void Start()
        {
            stateName = "SplashScreen";
            stateType = GameStateManager.StateType.SplashScreen;

            base.Start();

            _eventTime = Time.time;
        }

        protected override void OnDisable()
        {
        }

        public void Update()
        {
            // Keeps requesting every frame after the time is up, and GameStateManager ignores the
            // repeats once InGame is current. Started at 0.2 s with the default 1 s, the first
            // request comes at 1.2 s.
            if (Time.time - _eventTime >= transitionTime)
            {
                Global.Instance.GameStateManager.ChangeState(GameStateManager.StateType.InGame);
            }
        }
    }
}
