/*
 * Keeps a GameObject hidden until the tutorial reaches a configured step, then shows it when the
 * preceding step completes.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.Tutorial
{
    public class TutorialObjectEnabler : MonoBehaviour
    {
        public TutorialManager.TutorialStateType enablingState;

        /// <summary>
        /// An object whose step is already reached, or any object once the tutorial is Finished,
        /// stays as it is and never subscribes.
        /// </summary>
        void Start()
        {
            if (Global.Instance.CurrentGameData.tutorialState < enablingState
                && Global.Instance.CurrentGameData.tutorialState != TutorialManager.TutorialStateType.Finished)
            {
                Globals.Instance.GameManager.TutorialManager.StateCompletedEvent += EnableButton;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// For example, with enablingState PurchaseHook (5), the object appears once RemoveTile (4)
        /// completes, then unsubscribes.
        /// </summary>
        void EnableButton(TutorialManager.TutorialStateType type)
        {
            if (type == enablingState - 1)
            {
                gameObject.SetActive(true);
                Globals.Instance.GameManager.TutorialManager.StateCompletedEvent -= EnableButton;
            }
        }
    }
}
