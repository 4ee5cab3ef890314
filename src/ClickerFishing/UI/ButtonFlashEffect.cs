/*
 * Makes an image pulse between white and red. Each call to Flash sets the colour from the time
 * since the last swap. Once a full duration has passed, the two colours swap and the timer
 * restarts, so calling Flash every frame gives a back-and-forth fade.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
   public class ButtonFlashEffect : MonoBehaviour
   {
      public Image sprite;
      private float _eventTime;
      private Color colorA, colorB;
      public float duration = 1.5f;

        private void Awake()
        {
            _eventTime = Time.time;
            colorA = Color.white;
            colorB = Color.red;
        }

        public void Flash()
      {
         float distCovered = (Time.time - _eventTime);
         // With duration 1.5, the colour is halfway 0.75 s after the last swap.
         float fracDist = distCovered / duration;
         sprite.color = Color.Lerp(colorA, colorB, fracDist);
         if(fracDist >= 1f)
         {
            var temp = colorA;
            colorA = colorB;
            colorB = temp;

            _eventTime = Time.time;
         }
      }
   }   
}
