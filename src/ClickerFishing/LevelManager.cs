/*
 * Builds the scene content for the current lake. It instantiates that lake's prefab under
 * levelSetupParent, keeps its LevelSetup, and refreshes ambiance, music and rain audio for the
 * camera's current view. Lake numbers are 1-based: lake n uses levelSetupPrefabs[n - 1].
 * ChangeLakeSetup also respawns rain particles when a rain event is still active, and
 * ShowLakeIntroduction puts the intro overlay on the main panel.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ClickerFishing
{
	public class LevelManager : MonoBehaviour
    {
      public int currentLevel = 0;

      public LakeConfig configs;

      public LevelSetup currentLevelSetup;

      [SerializeField] private Transform[] levelSetupPrefabs = null;
      [SerializeField] private Transform _lakeIntroPrefab;
      public Transform levelSetupParent;

      public void Awake()
      {
         // The saved lake number picks the prefab. Lake 1 maps to index 0, so the array needs at
         // least as many prefabs as there are lakes.
         currentLevel = Global.Instance.CurrentGameData.lake;
         if (currentLevelSetup != null)
         {
            // The old layout is destroyed before the new one is created, so only one lake layout
            // remains under the parent.
            Destroy(currentLevelSetup.gameObject);
         }

         var newSetup = Instantiate(levelSetupPrefabs[currentLevel - 1], levelSetupParent, false);
         currentLevelSetup = newSetup.GetComponent<LevelSetup>();
         UpdateAudio(currentLevel);
      }

      public void ChangeLake(int level)
      {

      }
      public void ChangeLakeSetup(int level)
      {
         currentLevel = level;
         if (currentLevelSetup != null)
         {
            Destroy(currentLevelSetup.gameObject);
         }
         
         var newSetup = Instantiate(levelSetupPrefabs[currentLevel - 1], levelSetupParent, false);
         currentLevelSetup = newSetup.GetComponent<LevelSetup>();
         UpdateAudio(level);
         UpdateRainEffect();
      }

      private void UpdateAudio(int level)
      {
         CameraMovement.View currentView = Globals.Instance.CameraMovement.currentView;
         Globals.Instance.AudioManager.ChangeAmbiance(currentView);
         Globals.Instance.AudioManager.ChangeMusic(currentView);
         Globals.Instance.AudioManager.ChangeRainAudio(currentView, false);
      }

      private void UpdateRainEffect() // Used when changing lakes, to update rain effects if a rain event is still running
      {
         if(Globals.Instance.EventManager.rainEvent.IsActive)
         {
            Globals.Instance.EventManager.rainEvent.SpawnParticleEffects(true);
         }
      }

      public IEnumerator ShowLakeIntroduction(int newLake, float previousFPS, float previousFPT)
      {
         LakeIntroduction intro = (Instantiate(_lakeIntroPrefab, UIManager.Instance.mainPanel.transform, false)).GetComponent<LakeIntroduction>();
         // Unity cannot start a coroutine on an inactive object, so this waits until the intro is
         // active in the hierarchy. The routine then runs on the intro itself and is tied to its
         // lifetime.
         yield return new WaitUntil(() => intro.gameObject.activeInHierarchy == true);
         intro.StartCoroutine(intro.ShowLakeIntroductionRoutine(newLake, previousFPS, previousFPT));
      }

   }
} 
