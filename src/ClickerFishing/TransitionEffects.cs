/*
 * Plays the screen-wipe animation used between the main, perk and lake views. PlayEffect picks a
 * sprite and a start height for the given direction, then hands off to TransitionRoutine.
 * TransitionRoutine shows the sprite holder, tweens it to the opposite side with DOTween and hides
 * it again when the tween ends. IsPlaying stays true from the start of PlayEffect until the holder
 * is hidden, so callers can poll it or yield on PlayEffect to wait for the transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace ClickerFishing
{
   public class TransitionEffects : MonoBehaviour
   {
      [SerializeField] private float tweenOffset;

      [SerializeField] private Transform camTransform;

      [SerializeField] private Transform _spriteHolder;

      [SerializeField] private SpriteRenderer _spriteRenderer;

      [SerializeField] private Sprite _bubblesSprite;

      [SerializeField] private Sprite _cloudsSprite;

      public bool IsPlaying { get; private set; }

      private Tween transitionTween;

      public IEnumerator PlayEffect(TransitionType type, float duration)
      {
         IsPlaying = true;

         float targetY = 0;
         // Bubbles are used when leaving the perk view or entering it from main; clouds are used
         // when leaving the lake view or entering it from main. MainToPerk, LakeToMain and
         // LakeToPerk move up from -16 to 16, and the other three move down from 16 to -16. Null
         // matches no case, so targetY stays 0 and the sprite and start position keep their last
         // values.
         switch (type) {
            case TransitionType.MainToPerk:
               _spriteRenderer.sprite = _bubblesSprite;
               _spriteHolder.localPosition = new Vector3(0, -16, 0);
               targetY = 16;
               break;
            case TransitionType.MainToLake:
               _spriteRenderer.sprite = _cloudsSprite;
               _spriteHolder.localPosition = new Vector3(0, 16, 0);
               targetY = -16;
               break;
            case TransitionType.PerkToMain:
               _spriteRenderer.sprite = _bubblesSprite;
               _spriteHolder.localPosition = new Vector3(0, 16, 0);
               targetY = -16;
               break;
            case TransitionType.PerkToLake:
               _spriteRenderer.sprite = _bubblesSprite;
               _spriteHolder.localPosition = new Vector3(0, 16, 0);
               targetY = -16;
               break;
            case TransitionType.LakeToMain:
               _spriteRenderer.sprite = _cloudsSprite;
               _spriteHolder.localPosition = new Vector3(0, -16, 0);
               targetY = 16;
               break;
            case TransitionType.LakeToPerk:
               _spriteRenderer.sprite = _cloudsSprite;
               _spriteHolder.localPosition = new Vector3(0, -16, 0);
               targetY = 16;
               break;
         }

         yield return StartCoroutine(TransitionRoutine(targetY, duration));
      }

      private IEnumerator TransitionRoutine(float targetY, float duration)
      {
         _spriteHolder.gameObject.SetActive(true);
         // The tween lasts duration plus the inspector tweenOffset and uses an ease-out-quad
         // curve. The handle is kept so the next line can poll it.
         transitionTween = _spriteHolder.DOLocalMoveY(targetY, duration + tweenOffset).SetEase(Ease.OutQuad);
         // Checks once per frame until DOTween reports that the tween has stopped, then hides the
         // holder and clears IsPlaying.
         yield return new WaitWhile(() => transitionTween.IsPlaying());
         _spriteHolder.gameObject.SetActive(false);
         IsPlaying = false;
      }

      /// <summary>
      /// Null is the enum's default value and has no case in PlayEffect.
      /// </summary>
      public enum TransitionType
      {
         Null,
         MainToPerk,
         MainToLake,
         PerkToMain,
         PerkToLake,
         LakeToMain,
         LakeToPerk,
      }
   }
}
