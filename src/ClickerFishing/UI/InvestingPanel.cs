/*
 * Shows the player's investment state in a popup: the deposit/withdraw button label, each risk
 * tier's value and percentage change, the totals, a cycle timer and a graph, all read from the
 * player's Investing object. Init must run before any other member, because every method reads
 * _investing and Init is what fills it in. Open sets the button label, whether the button can be
 * pressed and the locked overlays. UpdateValues, called from outside, refreshes the numbers,
 * colors and graph. Update redraws the timer each frame, and a language change rebuilds the
 * translated labels. Both withdraw paths here also reset the graph.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class InvestingPanel : Popup
    {
        [SerializeField]
        private TextMeshProUGUI _timerText;
        [SerializeField]
        private InvestingGraph _graph;
        /// <summary>
        /// Overlays shown over a risk tier while it is locked; Open switches each one from the
        /// matching unlock flag.
        /// </summary>
        public Transform lowRiskLocked;
        public Transform mediumRiskLocked;
        public Transform highRiskLocked;

        public TextMeshProUGUI title;
        public TextMeshProUGUI lowText;
        public TextMeshProUGUI mediumText;
        public TextMeshProUGUI highText;

        public TextMeshProUGUI lowRiskValueText;
        public TextMeshProUGUI lowRiskChangeText;

        public TextMeshProUGUI mediumRiskValueText;
        public TextMeshProUGUI mediumRiskChangeText;

        public TextMeshProUGUI highRiskValueText;
        public TextMeshProUGUI highRiskChangeText;

        public TextMeshProUGUI totalValueText;
        public TextMeshProUGUI totalChangeText;

        public Button deposit;
        public Button withdraw;

        /// <summary>
        /// Applied to tier texts by GetColor: positiveColor for a change of zero or more,
        /// negativeColor below zero.
        /// </summary>
        public Color positiveColor;
        public Color negativeColor;

        /// <summary>
        /// Passed as argument {0} to the localized total-value and total-change templates, picked
        /// by the sign of the total change.
        /// </summary>
        public string positiveColorCode;
        public string negativeColorCode;

        Investing _investing;

        public InvestingGraph InvestingGraph { get { return _graph; } }

        public void Init()
        {
            _investing = Globals.Instance.Player.Investing;
            // Replaces whatever graph was assigned in the inspector with the first InvestingGraph
            // found on this object or its children, inactive ones included (the panel is closed).
            _graph = GetComponentInChildren<InvestingGraph>(true);
        }

        private void Awake()
        {
            // Subscribed on first activation and not removed here; the handler reads _investing,
            // so Init has to have run before the language can change.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        /// <summary>
        /// Rebuilds the translated texts after a language switch: the button label from the
        /// invested flag, and the two total lines. The change template gets a color code, a sign
        /// and the value. For a change of -3.456 that is negativeColorCode, an empty sign and
        /// "-3.46"; for 0 it is positiveColorCode, "+" and "0.00".
        /// </summary>
        void UpdateTextFields()
        {
            if (_investing.Invested)
            {
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Withdraw");
            }
            else
            {
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
            }

            totalValueText.text = string.Format(Language.Get("Invest_TotalValue"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, NumberFormatter.FormatNumber(_investing.GetTotalValue()));
            totalChangeText.text = string.Format(Language.Get("Invest_TotalChange"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, _investing.GetTotalChange() >= 0 ? "+" : string.Empty, _investing.GetTotalChange().ToString("N2"));
        }

        /// <summary>
        /// Redraws the timer every frame while invested, as the clock sprite followed by CycleTimer
        /// rounded to a whole number (12.6 shows as 13); otherwise the text is cleared.
        /// </summary>
        void Update()
        {
            if (_investing.Invested)
                _timerText.text = string.Format("{0}{1}", "<sprite=\"iconsUI\" name=\"clock\">", _investing.CycleTimer.ToString("N0"));
            else
                _timerText.text = string.Empty;
        }

        /// <summary>
        /// Ignored when already hidden, so the close sound plays once; base.Close clears the
        /// current popup and stops any opening tween before the object is deactivated.
        /// </summary>
        public override void Close()
        {
            if (!this.gameObject.activeInHierarchy)
                return;

            base.Close();
            this.gameObject.SetActive(false);

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonClose, false);
        }

        /// <summary>
        /// Deposits only when not invested and the player holds at least 100 fish. Every other
        /// case, including a player who is not invested but has fewer than 100 fish, takes the
        /// withdraw branch, which also resets the graph. The button sound plays in both cases.
        /// </summary>
        public void InvestPressed()
        {
            if (!_investing.Invested && Globals.Instance.GameManager.GetFishCollected() >= 100)
            {
                _investing.Invest();
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Withdraw");
            }
            else
            {
                _investing.Withdraw();
                _graph.Reset();
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
            }

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);
        }

        /// <summary>
        /// Withdraws without the fish check, resets the graph and sets the button back to its
        /// deposit label.
        /// </summary>
        public void WithdrawPressed()
        {
            _investing.Withdraw();
            _graph.Reset();
            deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
        }

        /// <summary>
        /// Returns early when already shown. The deposit button is made non-interactable only when
        /// no tier is unlocked; while invested, its interactable state is left as it was.
        /// </summary>
        public override void Open()
        {
            if (this.gameObject.activeInHierarchy)
                return;

            base.Open();
            this.gameObject.SetActive(true);

            var audioSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
            audioSource.gameObject.SetActive(true);
            Globals.Instance.AudioManager.PlayAudio(audioSource, Audio.AudioManager.SFXType.ButtonOpen, false);

            if (_investing.Invested)
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Withdraw");
            else
            {
                if (!_investing.lowRiskUnlocked && !_investing.mediumRiskUnlocked && !_investing.highRiskUnlocked)
                    deposit.interactable = false;
                else
                    deposit.interactable = true;

                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
            }

            if (_investing.lowRiskUnlocked)
                lowRiskLocked.gameObject.SetActive(false);
            else
                lowRiskLocked.gameObject.SetActive(true);
            if (_investing.mediumRiskUnlocked)
                mediumRiskLocked.gameObject.SetActive(false);
            else
                mediumRiskLocked.gameObject.SetActive(true);
            if (_investing.highRiskUnlocked)
                highRiskLocked.gameObject.SetActive(false);
            else
                highRiskLocked.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passes the per-series maximum values straight to the graph; _graph must already be set,
        /// normally by Init.
        /// </summary>
        public void InitializeGraph(params float[] maxValues)
        {
            _graph.Initialize(maxValues);
        }

        /// <summary>
        /// Refreshes each tier's value and percentage change, then the totals and the graph. A tier
        /// whose track is null shows "0" and "0%" in positiveColor and gives 0 to the graph. A
        /// change of 2.5 reads "+2.50%" and one of -1.234 reads "-1.23%"; the value text takes the
        /// same color as the change text.
        /// </summary>
        public void UpdateValues()
        {
            if (_investing.lowRiskTrack != null)
            {
                lowRiskValueText.text = NumberFormatter.FormatNumber(_investing.lowRiskTrack.GetCurrentValue());
                lowRiskChangeText.text = string.Format("{0}{1}%", (_investing.lowRiskTrack.GetCurrentChange() >= 0) ? "+" : string.Empty, _investing.lowRiskTrack.GetCurrentChange().ToString("N2"));
                lowRiskChangeText.color = GetColor(_investing.lowRiskTrack.GetCurrentChange());
                lowRiskValueText.color = lowRiskChangeText.color;
            }
            else
            {
                lowRiskValueText.text = "0";
                lowRiskChangeText.text = "0%";
                lowRiskChangeText.color = positiveColor;
                lowRiskValueText.color = positiveColor;
            }

            if (_investing.mediumRiskTrack != null)
            {
                mediumRiskValueText.text = NumberFormatter.FormatNumber(_investing.mediumRiskTrack.GetCurrentValue());
                mediumRiskChangeText.text = string.Format("{0}{1}%", (_investing.mediumRiskTrack.GetCurrentChange() >= 0) ? "+" : string.Empty, _investing.mediumRiskTrack.GetCurrentChange().ToString("N2"));
                mediumRiskChangeText.color = GetColor(_investing.mediumRiskTrack.GetCurrentChange());
                mediumRiskValueText.color = mediumRiskChangeText.color;
            }
            else
            {
                mediumRiskValueText.text = "0";
                mediumRiskChangeText.text = "0%";
                mediumRiskChangeText.color = positiveColor;
                mediumRiskValueText.color = positiveColor;
            }

            if (_investing.highRiskTrack != null)
            {
                highRiskValueText.text = NumberFormatter.FormatNumber(_investing.highRiskTrack.GetCurrentValue());
                highRiskChangeText.text = string.Format("{0}{1}%", (_investing.highRiskTrack.GetCurrentChange() >= 0) ? "+" : string.Empty, _investing.highRiskTrack.GetCurrentChange().ToString("N2"));
                highRiskChangeText.color = GetColor(_investing.highRiskTrack.GetCurrentChange());
                highRiskValueText.color = highRiskChangeText.color;
            }
            else
            {
                highRiskValueText.text = "0";
                highRiskChangeText.text = "0%";
                highRiskChangeText.color = positiveColor;
                highRiskValueText.color = positiveColor;
            }

            totalValueText.text = string.Format(Language.Get("Invest_TotalValue"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, NumberFormatter.FormatNumber(_investing.GetTotalValue()));
            totalChangeText.text = string.Format(Language.Get("Invest_TotalChange"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, _investing.GetTotalChange() >= 0 ? "+" : string.Empty, _investing.GetTotalChange().ToString("N2"));

            // The graph update is skipped when no InvestingGraph was found.
            if (_graph != null)
            {
                _graph.UpdateGraph(
       _investing.lowRiskTrack != null ? _investing.lowRiskTrack.GetCurrentChange() : 0,
       _investing.mediumRiskTrack != null ? _investing.mediumRiskTrack.GetCurrentChange() : 0,
       _investing.highRiskTrack != null ? _investing.highRiskTrack.GetCurrentChange() : 0);
            }
        }

        /// <summary>
        /// Zero counts as positive, matching the "+" sign shown for a change of 0.
        /// </summary>
        Color GetColor(float change)
        {
            return (change >= 0) ? positiveColor : negativeColor;
        }
    }
}
