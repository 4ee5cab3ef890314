// Stand-in for Unity Ads (UnityEngine.Advertisements, legacy Advertisement API): no ad is ever ready and a show
// ends unwatched; only a test's own call (TestReady, TestFinishNextShow) makes an ad ready or lets one finish.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public class MetaData
    {
        public string category { get; }
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public MetaData(string category)
        {
            this.category = category;
        }

        public void Set(string key, object value)
        {
            _values[key] = value;
        }

        public override string ToString()
        {
            return category + ": " + string.Join(", ", _values);
        }
    }

    public static class Advertisement
    {
        /// <summary>Set by tests only: ads count as loaded.</summary>
        public static bool TestReady;
        /// <summary>Set by tests only: the next show of a ready ad ends Finished.</summary>
        public static bool TestFinishNextShow;

        // A new game starts with the test switches off, as the other stand-ins clear their state.
        static Advertisement() => Engine.Resetting += () => (TestReady, TestFinishNextShow) = (false, false);

        static bool _initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            _initialized = true;
            Debug.Log("Unity Ads: initialized " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId)
        {
            return _initialized && TestReady;
        }

        /// <summary>
        /// An ad that is not ready fails; a ready one is skipped unless a test lets it finish.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = !IsReady(placementId) ? ShowResult.Failed
                : TestFinishNextShow ? ShowResult.Finished : ShowResult.Skipped;
            TestFinishNextShow = false;
            showOptions.resultCallback?.Invoke(result);
        }

        public static void SetMetaData(MetaData metaData)
        {
            Debug.Log("Unity Ads: metadata " + metaData);
        }
    }
}
