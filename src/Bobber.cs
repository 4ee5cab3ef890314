/*
 * Caches the child Animator in Start; Jump restarts its "bobber_jump" state from the first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Systems;
using ClickerFishing.Audio;

public class Bobber : MonoBehaviour
{
   Animator _animator;

   void Start()
   {
      _animator = GetComponentInChildren<Animator>();
   }

   public void Jump()
   {
      _animator.Play("bobber_jump", -1, 0f);
   }
   
}
