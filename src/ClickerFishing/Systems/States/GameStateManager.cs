/*
 * Tracks the current game state and switches it by replacing a child "State" object with a new
 * state component; SetState builds only the InGame state.
 */
using UnityEngine;

namespace ClickerFishing.Systems.States
{
    public class GameStateManager : MonoBehaviour
    {
        public StateType currentState = StateType.Null;
        public GameObject currentStateObj;

        private GameStateBase currentStateComponent;

        public enum StateType
        {
            Null,
            SplashScreen,
            InGame,
        }

        public void Awake()
        {
            // Picks up a state already placed under this object without changing currentState.
            currentStateComponent = GetComponentInChildren<GameStateBase>();
        }

        public void ChangeState(StateType targetState)
        {
            // Repeated requests for the current state are ignored, so a caller can ask every frame
            // without rebuilding the state.
            if (targetState == currentState)
                return;

            SetState(targetState);
        }

        private void SetState(StateType targetState)
        {
            Destroy(currentStateObj);

            currentStateObj = new GameObject("State");
            currentStateObj.transform.SetParent(gameObject.transform, false);

            if (targetState == StateType.InGame)
            {
                currentStateComponent = currentStateObj.AddComponent<GameStateInGame>();
                currentState = StateType.InGame;
            }
            else
            {
                // Any other target leaves an empty State object and currentState unchanged.
                Debug.LogError("GameStateManager: Target StateType could not be found.");
            }
        }
    }
}
