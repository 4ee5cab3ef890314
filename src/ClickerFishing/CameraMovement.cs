/*
 * Moves the camera between three fixed positions, one per view, and swaps the UI and audio to
 * match. SwitchView refuses while a move runs or the shop is open. Otherwise TweenCamera locks the
 * three view buttons, raises ViewChangingEvent and closes the panel of the view being left. It
 * then tweens the camera, opens the new view's panel once the tween ends, waits for the transition
 * effect, unlocks the buttons and raises ViewChangedEvent. isMoving and currentView are the state
 * shared across calls, and LevelManager also reads currentView to pick audio. Sounds and screen
 * effects are skipped while an ascension or a UI transition is running.
 */
using ClickerFishing.Audio;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
   public class CameraMovement : MonoBehaviour
   {
      /// <summary>
      /// This is passed to DOMove as the tween duration in seconds, so 5 means a five-second move
      /// and larger values are slower. The transition effect is given the same length.
      /// </summary>
      public float transitionSpeed = 5f;
      public Vector3 mainViewPosition;
      public Vector3 upgradeViewPosition;
      public Vector3 contraptionViewPosition;
      public bool mainViewActive = true;
      public bool isMoving = false;
      public enum View
      {
         Null = 0,
         Main,
         Upgrades,
         Contraptions
      }

      public View currentView = View.Main;

      public TransitionEffects transitionEffects;
      public ViewButton lakeButton, perkButton, mainButton;

      private float _eventTime, _distance;

      public delegate void ViewChanged(View newView);
      public event ViewChanged ViewChangedEvent;

      /// <summary>
      /// Raised at the start of TweenCamera with the target view, before any button, tap area or
      /// panel changes.
      /// </summary>
      public delegate void ViewChanging(View newView);
      public event ViewChanging ViewChangingEvent;

      void Awake()
      {
         // Keeps the device screen from dimming or locking while the game runs.
         Screen.sleepTimeout = SleepTimeout.NeverSleep;
         transitionEffects = GetComponentInChildren<TransitionEffects>();
      }

      private void Start()
      {
         // At start the main view shows as selected and its button is locked; after any switch
         // completes, TweenCamera leaves all three buttons interactable.
         mainButton.SetPressed(true);
         mainButton.SetInteractable(false);
      }

      public void SwitchView(View view)
      {
         // A request made while a tween is running or the shop is open is dropped, not queued.
         if(!isMoving && !Shop.Shop.isShopOpen)
         {
            StartCoroutine(TweenCamera(view));
         }
      }      

      public IEnumerator TweenCamera(View view)
      {
         // This stays Null when the target equals the current view or when sounds are suppressed,
         // and that Null type is still passed to PlayEffect. When the target equals the current
         // view, no panel is closed either.
         TransitionEffects.TransitionType _transitionType = TransitionEffects.TransitionType.Null;
         Tween _cameraTweener = null;
         Vector3 moveToPosition = Vector3.zero;
         // Set before the first yield, so a second SwitchView in the same frame is rejected.
         isMoving = true;

         lakeButton.SetInteractable(false);
         perkButton.SetInteractable(false);
         mainButton.SetInteractable(false);

         if (ViewChangingEvent != null)
         {
            ViewChangingEvent(view);
         }

         // Each case enables the matching tap area (the main one for Main, the lake one for
         // Contraptions, neither for Upgrades). It marks the target button pressed and closes the
         // panel belonging to the view being left.
         switch (view)
         {           
            //To main view
            case View.Main:
               Globals.Instance.InputManager.mainTapArea.gameObject.SetActive(true);
               Globals.Instance.InputManager.lakeTapArea.gameObject.SetActive(false);
               mainButton.SetPressed(true);
               lakeButton.SetPressed(false);
               perkButton.SetPressed(false);
               if (currentView == View.Upgrades)
               {
                  // During an ascension or a UI transition only the panel swap happens, with no
                  // sound and no transition type.
                  if (!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionMainFromPerk, false);
                     _transitionType = TransitionEffects.TransitionType.PerkToMain;
                  }
                  UIManager.Instance.upgradePanel.Close();
               }
               else if(currentView == View.Contraptions)
               {
                  if(!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionMainFromTools, false);
                     _transitionType = TransitionEffects.TransitionType.LakeToMain;
                  }
                  UIManager.Instance.contraptionPanel.Close();
               }
               moveToPosition = mainViewPosition;
               // currentView is updated before the tween starts, so the audio calls below already
               // use the target view.
               currentView = View.Main;
            break;

            //To perk view
            case View.Upgrades:
               Globals.Instance.InputManager.mainTapArea.gameObject.SetActive(false);
               Globals.Instance.InputManager.lakeTapArea.gameObject.SetActive(false);
               lakeButton.SetPressed(false);
               mainButton.SetPressed(false);
               perkButton.SetPressed(true);
               if (currentView == View.Main)
               {
                  if (!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionPerkFromMain, false);
                     _transitionType = TransitionEffects.TransitionType.MainToPerk;
                  }
                  UIManager.Instance.mainPanel.Close();
               }
               else if(currentView == View.Contraptions)
               {
                  if(!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     _transitionType = TransitionEffects.TransitionType.LakeToPerk;
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionPerkFromMain, false);
                  }
                  UIManager.Instance.contraptionPanel.Close();
               }
               moveToPosition = upgradeViewPosition;
               currentView = View.Upgrades;
            break;

            //To lake view
            case View.Contraptions:
               Globals.Instance.InputManager.mainTapArea.gameObject.SetActive(false);
               Globals.Instance.InputManager.lakeTapArea.gameObject.SetActive(true);
               lakeButton.SetPressed(true);
               mainButton.SetPressed(false);
               perkButton.SetPressed(false);
               if(currentView == View.Main)
               {
                  if (!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionToolsFromMain, false);
                     _transitionType = TransitionEffects.TransitionType.MainToLake;
                  }
                  UIManager.Instance.mainPanel.Close();
               }
               else if(currentView == View.Upgrades)
               {
                  if(!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
                  {
                     AudioSource sfxAudioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
                     sfxAudioSource.gameObject.SetActive(true);
                     Globals.Instance.AudioManager.PlayAudio(sfxAudioSource, AudioManager.SFXType.TransitionToolsFromMain, false);
                     _transitionType = TransitionEffects.TransitionType.PerkToLake;
                  }
                  UIManager.Instance.upgradePanel.Close();
               }
               moveToPosition = contraptionViewPosition;
               currentView = View.Contraptions;
            break;
         }        

         // Ambiance, rain and music switch at the start of the move rather than when the camera
         // lands.
         Globals.Instance.AudioManager.ChangeAmbiance(currentView);
         Globals.Instance.AudioManager.ChangeRainAudio(currentView, false);
         Globals.Instance.AudioManager.ChangeMusic(currentView);
         // InQuad starts slowly and speeds up toward moveToPosition.
         _cameraTweener = transform.DOMove(moveToPosition, transitionSpeed).SetEase(Ease.InQuad);
               
         if (!Globals.Instance.Ascension.IsAscending && !UIManager.Instance.PerformingTransition)
         {
            StartCoroutine(transitionEffects.PlayEffect(_transitionType, transitionSpeed));
         }
         // The target panel opens only after the camera has arrived.
         yield return new WaitWhile(()=> _cameraTweener.IsPlaying());

         switch (currentView)
         {
            case View.Main:
               UIManager.Instance.mainPanel.Open();
               break;

            case View.Upgrades:
               UIManager.Instance.upgradePanel.Open();
               break;

            case View.Contraptions:
               UIManager.Instance.contraptionPanel.Open();
               break;
         }
         

         // Buttons stay locked until the transition effect has also stopped, not just the camera
         // tween.
         yield return new WaitWhile(()=> transitionEffects.IsPlaying);

         isMoving = false;
         lakeButton.SetInteractable(true);
         perkButton.SetInteractable(true);
         mainButton.SetInteractable(true);

         // Raised last, after the buttons are unlocked, with the view now shown.
         if(ViewChangedEvent != null)
         {
            ViewChangedEvent(currentView);
         }
      }

      
   }
} 
