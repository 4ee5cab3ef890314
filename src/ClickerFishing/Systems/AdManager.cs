using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ClickerFishing.Systems
{
    /// <summary>
    /// Owns the rewarded ads and the limits the ad popups wait by, in seconds.
    /// </summary>
    public class AdManager
    {
        /// <summary>
        /// How long a popup waits for an ad to load.
        /// </summary>
        public float adWaitTimeoutLimit = 5f;
        /// <summary>
        /// A press during that wait plays the ad on its own only if the ad loads within this time.
        /// </summary>
        public float adAutoplayTimeoutLimit = 3f;

        public UnityAds Ads { get; private set; }

        public AdManager()
        {
            Ads = new UnityAds();
        }

        /// <summary>
        /// Passes the player's answer to Unity Ads, which keeps it between sessions.
        /// </summary>
        public void SetUserConsent(bool consent)
        {
            MetaData gdprMetaData = new MetaData("gdpr");
            gdprMetaData.Set("consent", consent ? "true" : "false");
            Advertisement.SetMetaData(gdprMetaData);
        }
    }

    /// <summary>
    /// Rewarded video through Unity Ads. Audio is muted while an ad shows; AdFinishedEvent brings
    /// it back whatever the result.
    /// </summary>
    public class UnityAds
    {
        private const string GameId = "YOUR_UNITY_ADS_GAME_ID";
        private const string RewardedPlacementId = "rewardedVideo";

        public delegate void AdFinished(ShowResult result);
        public event AdFinished AdFinishedEvent;

        public bool ShowingRewardedAd { get; private set; }
        public bool CanShowRewarded => Advertisement.IsReady(RewardedPlacementId);

        public UnityAds()
        {
            Advertisement.Initialize(GameId, Debug.isDebugBuild);
        }

        /// <summary>
        /// The callback gets true for a finished ad, false for a skipped one and null when the ad
        /// failed to show.
        /// </summary>
        public void ShowRewardedAd(Action<bool?> callback)
        {
            Globals.Instance.AudioManager.MuteAllAudio();
            ShowingRewardedAd = true;
            Advertisement.Show(RewardedPlacementId, new ShowOptions { resultCallback = result =>
            {
                ShowingRewardedAd = false;
                if (result == ShowResult.Finished)
                {
                    Global.Instance.CurrentGameData.hasWatchedAd = true;
                    AppsFlyerHelper.AdWatchedEvent("UnityAds");
                }
                AdFinishedEvent?.Invoke(result);
                callback(result == ShowResult.Finished ? true : result == ShowResult.Skipped ? false : (bool?)null);
            }});
        }
    }
}
