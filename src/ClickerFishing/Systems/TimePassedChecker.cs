/*
 * Works out how many fish the player earned while the game was closed, from the saved exit time to
 * now, and credits them. ShowFishGainedWhileAway measures the gap, skips short gaps, and asks
 * CalculateIdleFishGains for the amount. Both calculators split the span into a rain part and a
 * dry part. For each part they set GameManager.RainMultiplier, call UpdateFishPerSecond so that
 * CombinedFishPerSecond reflects it, and multiply by the seconds in that part. They therefore
 * change shared GameManager state as a side effect, and the mixed rain/dry branches finish with
 * RainMultiplier at 0.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System;
using UnityEngine;

namespace ClickerFishing.Systems
{
	public static class TimePassedChecker
	{
		/// <summary>
		/// Returns the time passed in seconds since the game was last open
		/// </summary>
		/// <returns>float</returns>
		public static float GetTimePassedInSeconds()
		{
			// Uses local wall-clock time, so the result is negative if the saved exit time is
			// later than now.
			float timePassed = 0;
			timePassed = (float)(DateTime.Now - Global.Instance.CurrentGameData.timeAtAppExit).TotalSeconds;
			return timePassed;
		}

		/// <summary>
		/// Shows the UIpopup for how many fish the player gained since they closed the game
		/// </summary>
		public static void ShowFishGainedWhileAway()
		{
			TimeSpan timeSpan = (DateTime.Now - Global.Instance.CurrentGameData.timeAtAppExit);
			// Gaps of 5 seconds or less, and negative gaps, give nothing and show no popup.
			if (timeSpan.TotalSeconds > 5)
			{
				decimal fishGained = CalculateIdleFishGains(timeSpan);
					
				// Results below one whole fish neither show the popup nor get added.
				if (fishGained >= 1)
				{
					UIManager.Instance.ShowFishGainedWhileAway(fishGained);
					Globals.Instance.GameManager.AddFish(fishGained);
				}
			}
		}

        /// <summary>
        /// Calculates the amount of fish that would have been gained over the given timespan 
        /// without passing the one hour cutoff.
        /// </summary>
		/// <param name="timeSpan"></param>
        /// <returns>Fish gained over the timespan, capped at 1 hour</returns>
        public static decimal CalculateIdleFishGains(TimeSpan timeSpan)
        {
			decimal fishGained = 0;
			// Refreshes the rate before anything else; the branches below refresh it again after
			// changing RainMultiplier.
			Globals.Instance.GameManager.UpdateFishPerSecond();
			//no more than 1 hour
			if (timeSpan.TotalSeconds > 3600)
			{
				// Caps the span, so a 2-hour absence counts as exactly 3600 seconds.
				timeSpan = new TimeSpan(1, 0, 0);
			}

            try
            {
				// Rain outlasts the whole span, so every second is paid at the rain rate. Example:
				// rainDuration 600 and span 300 give 300 seconds of rain income.
				if (Global.Instance.CurrentGameData.eventData.rainDuration >= timeSpan.TotalSeconds)
				{
					Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
					Globals.Instance.GameManager.UpdateFishPerSecond();
					return decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(timeSpan.TotalSeconds));
				}
				else
				{
					// Splits the span around the remaining rain. Example: 3600 s with 600 s of
					// rain gives 600 s at the rain rate and time = 3000 s at the dry rate.
					float durationRemaining = Global.Instance.CurrentGameData.eventData.rainDuration;
					float time = (float)timeSpan.TotalSeconds - durationRemaining;

					if (durationRemaining > 0)
					{
						Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
						Globals.Instance.GameManager.UpdateFishPerSecond();
						// Each part is rounded on its own with decimal.Round (round-half-to-even),
						// so the total can differ from rounding the sum.
						fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(durationRemaining));
					}
					Globals.Instance.GameManager.RainMultiplier = 0;
					Globals.Instance.GameManager.UpdateFishPerSecond();
					fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)time);

					return fishGained;
				}
			}
			catch (OverflowException ex)
            {
				Debug.LogError("Caught exception in TimePassedChecker: " + ex.Message);
            }
			return fishGained;
		}
	
		/// <summary>
		/// Calculates the amount of fish that would have been gained over the given timespan. The gain is 
		/// scalled if the timespan is longer than 1 hour
		/// </summary>
		/// <param name="timeSpan"></param>
		/// <returns>Added fish gain at a scaled rate over 1 hour</returns>
		public static decimal CalculateIdleFishGained(TimeSpan timeSpan)
		{
			// Same rain/dry split as CalculateIdleFishGains, but there is no hard cap. Time beyond
			// the first hour is paid at a reduced rate, and an overflow returns decimal.MaxValue
			// instead of a partial sum.
			float durationRemaining = 0;
			float time = 0;
			Globals.Instance.GameManager.UpdateFishPerSecond();
			// Spans under an hour follow the same path as CalculateIdleFishGains and are not
			// scaled.
			if (timeSpan.TotalHours < 1)
			{
				try
				{
					if (Global.Instance.CurrentGameData.eventData.rainDuration >= timeSpan.TotalSeconds)
					{
						Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
						Globals.Instance.GameManager.UpdateFishPerSecond();
						return decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(timeSpan.TotalSeconds));
					}
					else
					{
						durationRemaining = Global.Instance.CurrentGameData.eventData.rainDuration;
						time = (float)timeSpan.TotalSeconds - durationRemaining;
						decimal fishGained = 0;

						if (durationRemaining > 0)
						{
							Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
							Globals.Instance.GameManager.UpdateFishPerSecond();
							fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(durationRemaining));

						}
						Globals.Instance.GameManager.RainMultiplier = 0;
						Globals.Instance.GameManager.UpdateFishPerSecond();
						fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)time);

						return fishGained;
					}
				}
				catch (OverflowException ex)
				{
					Debug.LogWarning("TimePassedChecker: " + ex.Message);
					return decimal.MaxValue;
				}
			}
			else
			{
				//solve for rain first to scale the calculations
				try
				{
					// Rain covers the whole span. The first 3600 s are paid in full; the rest is
					// multiplied by 1 / hours^0.75, where hours is the whole span. Example: 4
					// hours gives 4^0.75 ≈ 2.83, so the later 10800 s are paid at about 35%.
					if (Global.Instance.CurrentGameData.eventData.rainDuration >= timeSpan.TotalSeconds)
					{
						Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
						Globals.Instance.GameManager.UpdateFishPerSecond();
						decimal firstHourFish = decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * 3600m);
						decimal laterFish = decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * ((decimal)timeSpan.TotalSeconds - 3600m));

						float percentTime = (float)timeSpan.TotalSeconds / 3600f;
						laterFish *= (decimal)(1 / Mathf.Pow(percentTime, 0.75f));
						return firstHourFish + laterFish;
					}
					else
					{
						// The first hour is split between rain and dry time, then the rest is
						// handled separately.
						durationRemaining = Global.Instance.CurrentGameData.eventData.rainDuration ;
						time = (float)timeSpan.TotalSeconds - durationRemaining;
						decimal fishGained = 0;
						decimal fishGainedAfter = 0;

						//### first hour
						if (durationRemaining > 0)
						{
							Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
							Globals.Instance.GameManager.UpdateFishPerSecond();
							// Rain time in the first hour is at most 3600 s, and dry time is
							// whatever of the hour remains.
							fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)Mathf.Min(durationRemaining,3600));
						}
						Globals.Instance.GameManager.RainMultiplier = 0;
						Globals.Instance.GameManager.UpdateFishPerSecond();
						fishGained += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(Mathf.Max(3600- durationRemaining, 0)));

						//##### time after 1 hour
						durationRemaining = Mathf.Max(durationRemaining-3600, 0);
						time = (float)timeSpan.TotalSeconds - 3600 - durationRemaining;


						if (durationRemaining > 0)
						{
							Globals.Instance.GameManager.RainMultiplier = 1f * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
							Globals.Instance.GameManager.UpdateFishPerSecond();
							fishGainedAfter += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)(durationRemaining));

						}
						Globals.Instance.GameManager.RainMultiplier = 0;
						Globals.Instance.GameManager.UpdateFishPerSecond();
						fishGainedAfter += decimal.Round(Globals.Instance.GameManager.CombinedFishPerSecond * (decimal)time);

						// The scale factor uses the full span in hours and is applied only to
						// income earned after the first hour.
						float percentTime = (float)timeSpan.TotalSeconds / 3600f;
						fishGainedAfter *= (decimal)(1 / Mathf.Pow(percentTime, 0.75f));
						return fishGainedAfter+fishGained;
					}
				}
				catch (OverflowException ex)
				{
					// Overflow saturates to decimal.MaxValue instead of giving a partial result.
					Debug.LogWarning("TimePassedChecker: " + ex.Message);
					return decimal.MaxValue;
				}
			}
		}
	}
}
