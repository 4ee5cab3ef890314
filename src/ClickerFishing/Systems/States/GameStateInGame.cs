/*
 * In-game state that, on Start, records its name and type and loads the scene at build index 1
 * when no active GameObject named DevModeCheck exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ClickerFishing.Systems.States
{
    public class GameStateInGame : GameStateBase
    {
        public override void Start()
        {
            stateName = "InGame";
            stateType = GameStateManager.StateType.InGame;

            base.Start();


            if (GameObject.Find("DevModeCheck") == null)
            {
                SceneManager.LoadScene(1);
            }
        }

        protected override void OnDisable()
        {
        }
    }
}
