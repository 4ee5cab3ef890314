/*
 * Popup for the cheap chest that pays a fish reward, doubled if the player first watches a
 * rewarded ad. GiveRewards, also reached from the claim button, starts RewardRoutine. That routine
 * animates the reward in, then spends three seconds moving it into the game's fish total while the
 * shown number counts down. Closing passes control back to the chest by closing it and resuming
 * its timer.
 */
using ClickerFishing.Audio;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;

namespace ClickerFishing.UI
{
	public class CheapChestPopup : ChestPopup
	{
		public CheapChest chest;
		public CanvasGroup basePopupCanvasGroup;

		public RectTransform rewardFishSprite;
		public TextMeshProUGUI rewardFishText;

		private bool rewardsDoubled = false;

		public void Init(CheapChest chest)
		{
			this.chest = chest;
		}

		private void OnEnable()
		{
			title.text = Language.Get("Chest_Cheap_Title");
			description1.text = Language.Get("Chest_Cheap_Description1");
			description2.text = Language.Get("Chest_Cheap_Description2");
			claimButton.GetComponentInChildren<TextMeshProUGUI>(true).text = Language.Get("IdleProduction_Button");
		}

		public override void WatchAdPressed()
		{
			// Nothing happens once rewards are given, when no ad service is set, or when a
			// rewarded ad can't be shown.
			if (_rewardsGiven)
			{
				return;
			}

			if (Global.Instance.AdManager.Ads != null && Global.Instance.AdManager.Ads.CanShowRewarded)
			{
				Global.Instance.AdManager.Ads.ShowRewardedAd(AdFinished);
			}
		}

		protected override void AdFinished(bool? success)
		{
			// Only an explicit true doubles the reward; false or null leave it single.
			if (success == true)
			{
				rewardsDoubled = true;
			}

			base.AdFinished(success);
		}

		protected override void GiveRewards()
		{
			if (_rewardsGiven)
			{
				return;
			}

			base.GiveRewards();

			StartCoroutine(RewardRoutine());
		}

		public void ClaimPressed()
		{
			// Claiming without the ad leaves rewardsDoubled false.
			GiveRewards();
		}

		public override void Close()
		{
			if (chest != null)
			{
				chest.Close();
				chest.ResumeTimer();
			}

			base.Close();
		}

		protected override void RewardsClaimed()
		{
			chest.RewardsClaimed();
			Close();
		}

		public override IEnumerator RewardRoutine()
		{
			decimal reward = chest.fishReward;

			// If claimed after ad
			if (rewardsDoubled)
			{
				reward *= 2;
			}

			// Text
			rewardFishText.text = NumberFormatter.FormatNumber(reward);

			// Animation
			Sequence currentSequence = DOTween.Sequence();
			rewardFishSprite.gameObject.SetActive(true);
			currentSequence.Append(basePopupCanvasGroup.DOFade(0f, 0.2f));
			currentSequence.Append(rewardFishSprite.DOScale(1f, 0.5f).SetEase(Ease.OutBounce));
			currentSequence.Join(rewardFishText.rectTransform.DOScale(1f, 0.5f));
			currentSequence.Play();

			yield return new WaitWhile(() => currentSequence.IsPlaying()); // Wait

			yield return new WaitForSeconds(1f);

			float duration = 3f;

			float startTime = Time.time;
			// startTime was set in this same frame, so this starts at 0 and the loop is always
			// entered.
			float animationTime = (Time.time - startTime) / duration;
			var tempForText = decimal.Floor(reward);
			var tempForAdding = tempForText;
			decimal previous = 0;
			AudioSource aSource = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
			aSource.gameObject.SetActive(true);
			Globals.Instance.AudioManager.PlayAudio(aSource, AudioManager.SFXType.Scrolling, true);

			while (animationTime < 1)
			{
				animationTime = Mathf.Min((Time.time - startTime) / duration, 1f);

				if (Input.anyKeyDown)
				{
					// Jumping to 1 adds the rest of the reward in this frame and ends the loop.
					animationTime = 1f;
				}

				// The shown number falls from reward to 0 while the added amount rises. Each frame
				// only the rise since the last frame is passed on, so with reward 1000, 250 has
				// been added by t = 0.25 and the last 750 arrives at t = 1.
				tempForText = reward * (decimal)(1f - animationTime);
				tempForAdding = decimal.Floor(reward * (decimal)animationTime);

				decimal amountToAdd = decimal.Floor(tempForAdding - previous);
				previous = tempForAdding;

				if (amountToAdd > 0)
				{
					// Only whole fish are added, so the total added is the floor of reward.
					Globals.Instance.GameManager.AddFish(amountToAdd);
				}

				rewardFishText.text = NumberFormatter.FormatNumber(tempForText);

				yield return null;
			}
			// Stops the looping scroll sound started before the loop.
			aSource.Stop();

			yield return new WaitForSeconds(0.25f);

			// Close Animation
			currentSequence = DOTween.Sequence();
			currentSequence.Append(rewardFishSprite.DOScale(0f, 0.5f));
			currentSequence.Join(rewardFishText.rectTransform.DOScale(0f, 0.5f));
			currentSequence.Play();
			currentSequence.OnComplete(() => { RewardsClaimed(); });
		}
	}
}
