/*
 * Models one investment as a bounded random walk: each UpdateTrack call may nudge a multiplier
 * offset by a small, medium or big step, clamps it to ±maxMultiplier, and values the stake as
 * initial value × (1 + offset). Subclasses set the chances and max, persist the values and keep a
 * history of percent changes through the UpdateHistory and LoadData hooks, which are empty here.
 */
using System;
using ClickerFishing.Systems;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ClickerFishing {
	public class InvestmentTrack {
		protected decimal initialValue;
		protected decimal currentValue;
		protected float maxMultiplier;
		protected float currentMultiplier;

		protected float noChangeChance;
		protected float smallChangeChance;
		protected float mediumChangeChance;
		// we can easily derive the bigRange percentage chance

		protected float smallChangeRange;
		protected float mediumChangeRange;
		protected float bigChangeRange;

		protected float multiplierValue;
		public float valueTracker = 1f;

		public float MaxMultiplier {
			get { return maxMultiplier; }
			set { maxMultiplier = value; }
		}

		public virtual void Initialize(decimal initialValue) {
			// Step ranges are a third, a half and all of the max: a max of 0.3 gives ±0.1, ±0.15
			// and ±0.3.
			smallChangeRange = maxMultiplier / 3f;
			mediumChangeRange = maxMultiplier / 2f;
			bigChangeRange = maxMultiplier;
			
			this.initialValue = initialValue;
			currentValue = initialValue;
			currentMultiplier = 1f;
		}

		public virtual void UpdateTrack() {
			float previousMultiplierValue = multiplierValue;

			// X percentage chance to not change
			float changeIndex = Random.Range(0f, 100f);
			// Two rolls: a first roll below noChangeChance skips the step; otherwise a second
			// 0–100 roll picks small below smallChangeChance, medium below small plus medium, and
			// big for the rest.
			changeIndex = changeIndex < noChangeChance ? 0f : Random.Range(0f, 100f);

			if (changeIndex == 0f) {
				multiplierValue = previousMultiplierValue;
			}
			else if (changeIndex < smallChangeChance) {
				multiplierValue = previousMultiplierValue + Random.Range(-smallChangeRange, smallChangeRange);
			}
			else if (changeIndex < smallChangeChance + mediumChangeChance) {
				multiplierValue = previousMultiplierValue + Random.Range(-mediumChangeRange, mediumChangeRange);
			} else {
				multiplierValue = previousMultiplierValue + Random.Range(-bigChangeRange, bigChangeRange);
			}

			// An offset of 0.25 plus a small step of 0.1 clamps to 0.3, giving multiplier 1.3, so
			// a stake of 1000 becomes 1300.
			multiplierValue = Mathf.Clamp(multiplierValue, -maxMultiplier, maxMultiplier);
			currentMultiplier = 1 + multiplierValue;

			try {
				currentValue = initialValue * (decimal) currentMultiplier;
			}
			catch (OverflowException e) {
				Debug.Log("InvestmentTrack: " + e.Message);
				currentValue = decimal.MaxValue;
			}
			
		}

		public virtual void LoadData() {
			
		}

		public decimal GetCurrentValue() {
			return currentValue;
		}

		public float GetCurrentChange() {
			float percentChange = 0f;
			try {
				// A stake of 300 now worth 330 reports 10; a zero stake is caught and reports 0.
				percentChange = (float) ((currentValue / initialValue - decimal.One) * 100m);
			}
			catch (DivideByZeroException e) {
				Debug.LogError(e.Message);
				percentChange = 0;
			}

			return percentChange;
		}
		
		public virtual void UpdateHistory() {
			
		}
	}
}
