using UnityEngine;

namespace ClickerFishing.UI
{
    /* A class used to detect if an app is installed and launch it
     * via a UI button.
     */

    public class CrossPromotionButton : MonoBehaviour
    {
        /// <summary>
        /// Supplies the package id to launch and the fallback popup shown when launching fails.
        /// </summary>
        private CrossPromotionPopup popup;

        void Awake()
        {
            popup = GetComponentInParent<CrossPromotionPopup>();
        }

        public void OnPlayClicked() {
            CheckForApp();
        }

        /* Take the Package Name of the app to determine
         * if it's installed on the device and open it.
         * If it cannot be launched, show the popup instead.
         */


        public void CheckForApp() {

            //Get the Activity Instance.
            AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject Activity = UnityClass.GetStatic<AndroidJavaObject>("currentActivity");

            //Package Manager to query the app with.
            AndroidJavaObject PackageManager = Activity.Call<AndroidJavaObject>("getPackageManager");

            //Intent to launch this app. Use the package name of the other app to
            //check if it's installed... If so, open.
            AndroidJavaObject launchIntent = null;
            try {
                // Android Java calls; any exception while finding or starting the app falls
                // through to showing the popup instead.
                launchIntent = PackageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", popup.bundleId);

                Activity.Call("startActivity", launchIntent);
            } catch (System.Exception e) {
                Debug.Log(e.Message);
                popup.Open();
            }
        }

        
    }
    
}
