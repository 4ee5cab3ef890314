/*
 * Base for player state components: Start finds the Player in the parent chain and caches its
 * animator, so subclasses must call base.Start before they use playerAnimator.
 */
using ClickerFishing.Systems;

using UnityEngine;

namespace ClickerFishing
{
    public class State : MonoBehaviour
    {
        protected PlayerStateManager.StateType stateType;
        protected Animator playerAnimator;
        protected Player player;
        protected string stateName = string.Empty;

        protected virtual void Start()
        {
            player = GetComponentInParent<Player>();
            playerAnimator = player.GetAnimator();
        }

        protected virtual void OnDisable()
        {

        }
    }
}
