/*
 * Promotes another app. On Android it tries to launch that app by its package id, and if that
 * fails it opens this popup instead, whose button records analytics, grants a one-time goldfish
 * reward and opens the store page. Open and Close return early when the popup is already in the
 * requested state, so their sounds play only on a real change. The reward flag in game data also
 * decides whether the reward note is hidden and where the button sits.
 */
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Systems;
using TMPro;
using ClickerFishing.Audio;
using System.Xml.Serialization;

namespace ClickerFishing.UI
{
    public class CrossPromotionPopup : Popup
    {
        public string bundleId;
        public string playStoreURL;

        public string iosURL;

        public TextMeshProUGUI title;
        public TextMeshProUGUI buttonText;
        public TextMeshProUGUI rewardText;

        public GameObject note;
        public RectTransform buttonTransform;

        public override void Close()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            base.Close();

            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            
            Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonClose, false);
            gameObject.SetActive(false);
        }

        public override void Open()
        {
            if (gameObject.activeInHierarchy)
            {
                return;
            }

            base.Open();

            AudioSource source = Systems.Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            source.gameObject.SetActive(true);
            Systems.Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.ButtonOpen, false);
            gameObject.SetActive(true);

            UpdateTextFields();

            // Once the reward has been given, the note is hidden and the button moves to x 340;
            // otherwise the button sits at x 184.1 beside the note.
            if (Systems.Global.Instance.CurrentGameData.crossPromoRewarded)
            {
                note.gameObject.SetActive(false);
                Vector2 position = buttonTransform.anchoredPosition;
                position.x = 340;
                buttonTransform.anchoredPosition = position;
            }
            else
            {
                Vector2 position = buttonTransform.anchoredPosition;
                position.x = 184.1f;
                buttonTransform.anchoredPosition = position;
            }
        }

        public void CheckForApp()
        {
            // Reaches the current Android activity through UnityPlayer to get its package manager.
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
   
            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject launchIntent = null;
            try
            {
                //check if the app is installed or not
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);

                //attempt open the app
               ca.Call("startActivity", launchIntent);
                // Analytics receives true here because the installed app was launched.
                Systems.Globals.Instance.FrameworkBindings.Analytics.IdleAnimalsOpened(true, Systems.Global.Instance.CurrentGameData.landsTransformed);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                // If the lookup or the launch throws, the message is logged and the promotion
                // popup opens in place of the app.
                Open();
            }
        }

        //used by the button
        public void OpenStoreURL()
        {
            // The flag makes the 10-goldfish reward one-time; it is granted on this press, whether
            // or not the app is later installed.
            if (!Systems.Global.Instance.CurrentGameData.crossPromoRewarded)
            {
                Systems.Global.Instance.CurrentGameData.crossPromoRewarded = true;
                Systems.Globals.Instance.GameManager.GoldFish += 10;
            }

            // Analytics receives false here, which tells a store visit apart from the launch
            // reported in CheckForApp.
            Systems.Globals.Instance.FrameworkBindings.Analytics.IdleAnimalsOpened(false, Systems.Global.Instance.CurrentGameData.landsTransformed);
            Application.OpenURL(playStoreURL);
            UIManager.Instance.idleAnimalsPopup.Close();
        }

        private void UpdateTextFields()
        {
            // Texts are localized again on each open, so they follow the current language.
            title.text = Language.Get("Promotion_Title");
            buttonText.text = Language.Get("Promotion_Button");
            rewardText.text = Language.Get("Promotion_Reward");
        }
    }
}
