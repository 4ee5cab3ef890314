/*
 * Manages the ascension reset. Load restores the saved ascension count and multiplier, and
 * BeginAscension runs the Ascend coroutine. Ascend computes a bonus from the current run, calls
 * the grid, perk and game managers' reset methods, notifies AscendingEvent listeners, then raises
 * and saves the multiplier. IsAscending stays true for the whole coroutine, and CameraMovement
 * reads it to skip transition sounds and effects while the reset runs. When a save exists, the
 * multiplier given to GameManager is the stored base times the Fishpocalypse perk multiplier.
 */
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using UnityEngine;

namespace ClickerFishing
{
   public class Ascension : MonoBehaviour
    {
      public delegate void Ascending();
      public event Ascending AscendingEvent;
      [SerializeField]
      private bool hasAscended = false;
      [SerializeField]
      private bool _isAscending = false;
      public bool HasAscended
      {
         get { return hasAscended; }
         set { hasAscended = value; }
      }
      public bool IsAscending
      {
         get { return _isAscending; }
         set { _isAscending = value; }
      }

      public int ascensionCount = 0;

      public float currentAscensionMultiplier;
      public float baseAscensionMultiplier;
      public float ascensionMultiplierIncrease;
      public int lakeRequirement = 5;

      [SerializeField]
      private GameObject _ascensionCutScene;

      public void Init()
      {
      }

      public void Load()
      {
         // With no save, GameManager gets the inspector value of baseAscensionMultiplier as it is,
         // without the perk factor.
         if(Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName()))
         {
            ascensionCount = Global.Instance.CurrentGameData.ascensions;
            baseAscensionMultiplier = Global.Instance.CurrentGameData.ascensionMultiplier;
            currentAscensionMultiplier = baseAscensionMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse);
            Globals.Instance.GameManager.AscensionMultiplier = currentAscensionMultiplier;
         }
         else
         {
            Globals.Instance.GameManager.AscensionMultiplier = baseAscensionMultiplier;
         }
      }

      public void BeginAscension()
      {
         _isAscending = true;
         StartCoroutine(Ascend());
      }

      IEnumerator Ascend()
      {
         StartCoroutine(UIManager.Instance.PlayAscensionCutScene());
         yield return new WaitForSeconds(1f);
         // This is taken before any reset below runs, so it reflects the lake and water values as
         // they stood when ascension began.
         float newAscensionMultiplier = CalculateNewAscensionMultiplier();
         Globals.Instance.GridManager.AscensionReset();
         Globals.Instance.Player.PerkManager.AscensionReset(false);
         yield return new WaitForSeconds(1f);
         Globals.Instance.GameManager.AscensionReset();
         if (AscendingEvent != null)
         {
            AscendingEvent.Invoke();
         }
         Globals.Instance.EventManager.UpdateEventStats(EventManager.EventType.Rain);
         Globals.Instance.GridManager.UpdateLakeMultiplier();
         IncreaseAscensionMultiplier(newAscensionMultiplier);
         ascensionCount++;
         hasAscended = true;
         Global.Instance.CurrentGameData.ascensions = ascensionCount;
         Globals.Instance.Player.ChangeColors();
         _isAscending = false;
         Globals.Instance.FrameworkBindings.Analytics.Ascend(ascensionCount, currentAscensionMultiplier, Global.Instance.CurrentGameData.landsTransformed, Globals.Instance.GridManager.currentLake);

      }

      private void IncreaseAscensionMultiplier(float newMultiplier)
      {
         // Only the base is saved, so Load can reapply the current perk factor. For example, base
         // 1 plus a bonus of 2 gives 3; a perk multiplier of 1.5 makes the live value 4.5, while 3
         // is stored.
         baseAscensionMultiplier += newMultiplier;
         currentAscensionMultiplier = baseAscensionMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse);
         Globals.Instance.GameManager.AscensionMultiplier = currentAscensionMultiplier;
         Global.Instance.CurrentGameData.ascensionMultiplier = baseAscensionMultiplier;
      }

      public float CalculateNewAscensionMultiplier()
      {
         float newValue = 0f;
         // The highest lake reached this ascension times the highest water count, divided by 100:
         // lake 5 with a count of 40 gives 2.
         newValue = ((float)Global.Instance.CurrentGameData.lakeData.highestLakeReachedCurrentAscension * (float)Globals.Instance.GameManager.HighestWaterCount) / 100;

         return newValue;
      }
   }
} 
