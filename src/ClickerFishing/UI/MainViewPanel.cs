/*
 * Holds scene references to the main view's buttons and shows or hides the whole panel by setting
 * its GameObject active.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
	public class MainViewPanel : MonoBehaviour
	{
		public InvestingButton investingButton;
		public GoldenLandButton goldenLandButton;
		public RainButton rainButton;
		public TapEventButton tapEventButton;
		public Transform lakeButton;
		public PopupButton timeSkipButton;
		public PopupButton ascensionButton;

		public BossEventButton bossEventButton;

		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Open()
		{
			gameObject.SetActive(true);
		}
	}
}
