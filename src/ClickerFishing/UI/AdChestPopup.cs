/*
 * Popup for the ad chest that pays its gold fish reward with a counting animation. Init hands it
 * the chest. Once rewards are given, RewardRoutine fades the base popup, shows the reward and
 * moves fish one at a time into the game and bowl counters, with a sound and a flying effect for
 * each fish. When the count ends, the text shrinks away and RewardsClaimed notifies the chest and
 * closes the popup, which also closes the chest and resumes its timer.
 */
using ClickerFishing.Audio;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
	public class AdChestPopup : ChestPopup
	{
		public AdChest chest;
		public CanvasGroup basePopupCanvasGroup;

		public TextMeshProUGUI rewardFishText;

		/// <summary>
		/// RewardRoutine and RewardsClaimed use chest without a null check, so Init must run before
		/// any reward is given.
		/// </summary>
		public void Init(AdChest chest)
		{
			this.chest = chest;
		}

		private void OnEnable()
		{
			title.text = Language.Get("Chest_Ad_Title");
			description1.text = Language.Get("Chest_Ad_Description1");
			description2.text = Language.Get("Chest_Ad_Description2");
		}

		public override void Close()
		{
			StopCoroutine(RotateLoadingIconRoutine());
			if (chest != null)
			{
				chest.Close();
				chest.ResumeTimer();
			}
			base.Close();
		}

		protected override void AdFinished(bool? success)
		{
			base.AdFinished(success);
		}

		protected override void GiveRewards()
		{
			// The guard keeps a repeated call from starting a second RewardRoutine and paying out
			// twice.
			if (_rewardsGiven)
			{
				return;
			}

			base.GiveRewards();

			StartCoroutine(RewardRoutine());
		}

		protected override void RewardsClaimed()
		{
			chest.RewardsClaimed();
			Close();
		}

		public override IEnumerator RewardRoutine()
		{
			int reward = chest.GoldFishReward;

			// Text
			rewardFishText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + reward.ToString();

			// Animation
			Sequence currentSequence = DOTween.Sequence();
			currentSequence.Append(basePopupCanvasGroup.DOFade(0f, 0.2f));
			currentSequence.Join(rewardFishText.rectTransform.DOScale(1f, 0.5f));
			currentSequence.Play();

			yield return new WaitWhile(() => currentSequence.IsPlaying()); // Wait

			yield return new WaitForSeconds(1f);

			// Small rewards tick more slowly: 10 fish at 0.3 s take about 3 s, while 40 fish at
			// 0.2 s take about 8 s.
			float speed = reward < 16 ? 0.3f : 0.2f;

			float startTime = Time.time;
			var tempGold = reward;
			Tween rewardTextPunch = null;

			while (tempGold > 0)
			{
				if ((Time.time - startTime) >= speed)
				{
					startTime = Time.time;

					if (tempGold > 0)
					{
						tempGold--;

						rewardFishText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + tempGold.ToString();
						if (rewardTextPunch != null)
						{
							rewardTextPunch.Kill(true);
						}
						rewardFishText.transform.DOPunchScale(Vector3.one * 0.2f, speed, 5, 1f);

						// Audio
						var source = Globals.Instance.Pools.AudioSourcePool.GetPooledObject();
						source.gameObject.SetActive(true);
						Globals.Instance.AudioManager.PlayAudio(source, AudioManager.SFXType.GoldFishGained, false);

						SpawnEffect();

						// Each tick adds one fish to both counters, so each counter gains the full
						// reward in total.
						Globals.Instance.GameManager.GoldFish++;
						Shop.Shop.GoldFishInBowl++;
					}
				}

				// Any key pays all remaining fish at once, so the total paid still equals reward.
				if (Input.anyKeyDown)
				{
					Globals.Instance.GameManager.GoldFish += tempGold;
					Shop.Shop.GoldFishInBowl += tempGold;
					tempGold = 0;
					rewardFishText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + tempGold.ToString();
				}

				yield return null;
			}

			yield return new WaitForSeconds(0.25f);

			// Close Animation
			currentSequence = DOTween.Sequence();
			currentSequence.Append(rewardFishText.rectTransform.DOScale(0f, 0.5f));
			currentSequence.Play();
			// RewardsClaimed runs only after the shrink tween completes.
			currentSequence.OnComplete(() => { RewardsClaimed(); });
		}

		private void SpawnEffect()
		{
			var effect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
			effect.transform.position = rewardFishText.transform.position;
			// The effect starts at the reward text and flies toward the HUD gold fish counter.
			effect.Play(UIManager.Instance.hud.goldFishText.transform, 0.2f, 0.05f);
		}
	}
}
