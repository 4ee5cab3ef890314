/*
 * Drives a UI Image's fill amount as a fraction of a maximum set by Initialize, and clears the
 * attached timer text. The fill is progress/max when the instance flag _decreasingProgressBar and
 * the call's progressIsIncreasing argument differ, and (max − progress)/max when they match.
 * Initialize must run before any update so the divisor is set.
 */
namespace ClickerFishing.UI
{
    using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
    using TMPro;

    public class ProgressBar : MonoBehaviour
    {
        public bool _decreasingProgressBar;
        public Image fill;
        public TextMeshProUGUI timerText;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Divisor for every fill calculation; set only by Initialize.
        /// </summary>
        private float _progressMax;

        public void Initialize(float progressMax)
        {
            timerText.text = string.Empty;
            _progressMax = progressMax;
        }

        /// <summary>
        /// Puts the bar at its starting end: empty for a normal bar, full for a decreasing one.
        /// </summary>
        public void ResetProgress()
        {
            if (!_decreasingProgressBar)
            {
                fill.fillAmount = 0f;
            }
            else
            {
                fill.fillAmount = 1f;
            }
            
            timerText.text = string.Empty;
        }

        /// <summary>
        /// With max 10 and progress 3 and both flags false, fill = (10 − 3)/10 = 0.7; setting
        /// either flag alone gives 3/10 = 0.3, and setting both gives 0.7 again.
        /// </summary>
        public void UpdateProgressBar(float progress, bool progressIsIncreasing = false)
        {
            if (!progressIsIncreasing)
            {
                if (!_decreasingProgressBar)
                {
                    fill.fillAmount = (_progressMax - progress) / _progressMax;
                }
                else
                {
                    fill.fillAmount = progress / _progressMax;
                }
            }
            else
            {
                if (!_decreasingProgressBar)
                {
                    fill.fillAmount = progress / _progressMax;
                }
                else
                {
                    fill.fillAmount = (_progressMax - progress) / _progressMax; ;
                }
            }
        }

        /// <summary>
        /// Same as the float overload; progress is promoted to float because _progressMax is a
        /// float, so 3/10 yields 0.3, not integer 0.
        /// </summary>
        public void UpdateProgressBar(int progress, bool progressIsIncreasing = false)
        {
            if (!progressIsIncreasing)
            {
                if (!_decreasingProgressBar)
                {
                    fill.fillAmount = (_progressMax - progress) / _progressMax;
                }
                else
                {
                    fill.fillAmount = progress / _progressMax;
                }
            }
            else
            {
                if (!_decreasingProgressBar)
                {
                    fill.fillAmount = progress / _progressMax;
                }
                else
                {
                    fill.fillAmount = (_progressMax - progress) / _progressMax; ;
                }
            }

        }
    }
}
