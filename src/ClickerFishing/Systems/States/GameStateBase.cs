/*
 * Base component for game states: holds the state's type and display name, with Start and
 * OnDisable as overridable hooks.
 */
using UnityEngine;

namespace ClickerFishing.Systems.States
{
    public class GameStateBase : MonoBehaviour
    {
        public GameStateManager.StateType stateType;
        public string stateName = string.Empty;

        public virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
