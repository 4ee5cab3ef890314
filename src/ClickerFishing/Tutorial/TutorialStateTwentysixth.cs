/*
 * Waits until the player reaches lake 4 or a later one. Start completes at once when currentLake
 * is already 4 or more; otherwise it listens for lake changes. A change to lake 3 leaves the step
 * waiting, while a change to 4 or higher completes it. No finger or popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ClickerFishing.Systems;
using ClickerFishing.UI;

namespace ClickerFishing.Tutorial
{
    public class TutorialStateTwentysixth : TutorialState
    {
        protected override void Start()
        {
            state = TutorialManager.TutorialStateType.ShowRetireButton;
            stateName = "ShowRetireButton";
            tutorialView = CameraMovement.View.Main;

            base.Start();

            if (Globals.Instance.GridManager.currentLake >= 4)
            {
                stateCompleted = true;
            }
            else
            {
                Globals.Instance.GridManager.LakeChangedEvent += new GridManager.LakeChanged(LakeChanged);
            }
        }

        private void LakeChanged(int newLake)
        {
            if (newLake >= 4)
            {
                stateCompleted = true;
            }
        }

        protected override void OnDisable()
        {
            // Delegates compare by method and target, so this removes the handler from Start; if
            // it was never added, the removal does nothing.
            Globals.Instance.GridManager.LakeChangedEvent -= new GridManager.LakeChanged(LakeChanged);

            base.OnDisable();
        }
    }
}
