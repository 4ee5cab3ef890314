/*
 * Keeps a child GameObject carrying the player's current State component and swaps it when the
 * state type changes. ChangeState destroys the old child, and SetState creates a new one parented
 * here so the new state's Start can find the Player above it.
 */
using UnityEngine;

namespace ClickerFishing
{
    public class PlayerStateManager : MonoBehaviour
    {
        public enum StateType
        {
            Null,
            Idle,
            Sleeping,
            Fishing,
            BigFish
        }

        [SerializeField] private StateType _currentStateType;
        [SerializeField] private GameObject _stateObject;

        public StateType CurrentState
        {
            get
            {
                return _currentStateType;
            }
        }

        public void ChangeState(StateType type)
        {
            if (_currentStateType != type) // dont change the state if we are in this state already
            {
                // Unity destroys the object at the end of the frame, so the old and new state
                // objects briefly coexist.
                Destroy(_stateObject);
                SetState(type);
            }
        }
        private void SetState(StateType type)
        {
            // The child is named after the State class, whatever type is chosen.
            _stateObject = new GameObject(typeof(State).Name);
            _stateObject.transform.SetParent(transform);

            // StateType.Null has no case, so the child gets no component and _currentStateType
            // keeps its old value.
            switch (type)
            {
                case StateType.Idle:
                    _stateObject.AddComponent<IdleState>();
                    _currentStateType = StateType.Idle;
                    break;
                case StateType.Sleeping:
                    _stateObject.AddComponent<SleepingState>();
                    _currentStateType = StateType.Sleeping;
                    break;
                case StateType.Fishing:
                    _stateObject.AddComponent<FishingState>();
                    _currentStateType = StateType.Fishing;
                    break;
                case StateType.BigFish:
                    _stateObject.AddComponent<BigFishState>();
                    _currentStateType = StateType.BigFish;
                    break;
            }
        }
    }

}
