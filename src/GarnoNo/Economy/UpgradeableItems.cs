/*
 * Tracks an upgradeable item's level and derives its price and power from a setup asset. The level
 * is stored in PlayerPrefs under Setup.SaveKey. It is loaded on the first read of CurrentLevel or
 * by Init or Reset. Current price, current power and next power are cached, and dirty flags set on
 * each level change recompute them on demand. Exponential curves go through FormulaHelper, while
 * linear power is scaled by a power of two chosen from the PowerMultiplierLevels thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo.Economy {
	[Serializable]
	public class UpgradeableItem<T> where T : UpgradeableItemSetup {
		public T Setup;

		/// <summary>
		/// Stays false until the level has been read from PlayerPrefs, so the stored value is read
		/// only once.
		/// </summary>
		bool isLoaded = false;

		[ReadOnly, SerializeField]
		protected int currentLevel;
		protected double maxPower;
		[ReadOnly, SerializeField]
		protected double currentPower;
		[ReadOnly, SerializeField]
		protected double nextPower;
		[ReadOnly, SerializeField]
		protected double currentPrice;

		protected bool isDirtyMaxPower = true;
		protected bool isDirtyPower = true;
		protected bool isDirtyNextPower = true;
		protected bool isDirtyPrice = true;

		public virtual int CurrentLevel {
			get {
				// This first-read load assigns through the setter, so the loaded level is also
				// written straight back to PlayerPrefs.
				if(!isLoaded) {
					CurrentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
					isLoaded = true;
					isDirtyPower = true;
					isDirtyPrice = true;
					isDirtyNextPower = true;
				}

				return currentLevel;
			}

			// Each assignment marks the price, current power and next power as stale and saves the
			// level at once.
			protected set {
				currentLevel = value;
				isDirtyPower = true;
				isDirtyPrice = true;
				isDirtyNextPower = true;
				PlayerPrefs.SetInt(Setup.SaveKey, currentLevel);
			}
		}

		public int Index { get; set; }

		/// <summary>
		/// With MaxLevel 10, the item counts as completed once the level reaches 9.
		/// </summary>
		public bool IsCompleted => CurrentLevel >= Setup.MaxLevel - 1;

		public void IncreaseLevel() {
			// Reads through the getter, loading the level if needed, then saves through the
			// setter.
			CurrentLevel++;
		}

		public void ResetLevel() {
			CurrentLevel = 0;
		}

		public virtual double GetCurrentPrice() {
			if(isDirtyPrice) {
				if(Setup.IsPriceExponential) {
					// Prices the next level. In linear mode with base 100 and multiplier 1.1,
					// level 2 costs 100 + 1.1 × 3 = 103.3.
					currentPrice = GetValue(Setup.PriceBaseValue, Setup.PriceMultiplier, CurrentLevel + 1);
				} else {
					currentPrice = Setup.PriceBaseValue + (Setup.PriceMultiplier * (CurrentLevel + 1));
				}
				isDirtyPrice = false;
			}
			return currentPrice;
		}

		/// <summary>
		/// Gets the power for the current level.
		/// </summary>
		/// <returns>The power for the level.</returns>
		public virtual double GetCurrentPower() {
			if(isDirtyPower) {
				if(Setup.IsPowerExponential) {
					// Mathf.Max clamps the default level of -1 up to 0.
					currentPower = GetValue(Setup.PowerBaseValue, Setup.PowerIncreaseValue, Mathf.Max(CurrentLevel, 0));
				} else {
					int multiplier = 1;
					if(Setup.PowerMultiplierLevels.Count > 0) {
						int index = GetTargetPowerMultiplierIndex();
						// With thresholds [5, 10], level 6 tests 7 and gets index 1, so the
						// multiplier is 2. Power is then 100 + 100 × 2 × 6 = 1300.
						multiplier = (int)Mathf.Pow(2, index);
					}
					currentPower = Setup.PowerBaseValue + (Setup.PowerIncreaseValue * multiplier * Mathf.Max(CurrentLevel, 0));
				}
				isDirtyPower = false;
			}
			return currentPower;
		}

		public virtual double GetNextPower() {
			if(isDirtyNextPower) {
				if(Setup.IsPowerExponential) {
					nextPower = GetValue(Setup.PowerBaseValue, Setup.PowerIncreaseValue, Mathf.Max(CurrentLevel, 0) + 1);
				} else {
					int multiplier = 1;
					if(Setup.PowerMultiplierLevels.Count > 0) {
						// A modifier of 1 makes the threshold test look one level ahead.
						int index = GetTargetPowerMultiplierIndex(1);
						multiplier = (int)Mathf.Pow(2, index);
					}
					nextPower = Setup.PowerBaseValue + (Setup.PowerIncreaseValue * multiplier * (Mathf.Max(CurrentLevel, 0) + 1));
				}
				isDirtyNextPower = false;
			}
			return nextPower;
		}

		public virtual double GetMaxPower() {
			if(isDirtyMaxPower) {
				int multiplier = 1;
				if(Setup.PowerMultiplierLevels.Count > 0) {
					// The modifier makes the test compare MaxLevel + 1, whatever the current
					// level. This value uses the linear formula even when IsPowerExponential is
					// set.
					int index = GetTargetPowerMultiplierIndex(Setup.MaxLevel - CurrentLevel);
					multiplier = (int)Mathf.Pow(2, index);
				}
				maxPower = Setup.PowerBaseValue + (Setup.PowerIncreaseValue * multiplier * Mathf.Max(Setup.MaxLevel, 0));
				isDirtyMaxPower = false;
			}
			return maxPower;
		}

		protected double GetValue(double baseValue, double multiplier, int level) {
			double result = FormulaHelper.CalculateValue(baseValue, multiplier, level);

			// Keeps the value from falling below the level number itself.
			result = result < level ? level : result;

			return result;
		}

		/// <summary>
		/// Returns the index of the first listed threshold above CurrentLevel + 1 + levelModifier,
		/// checked in list order, or Count when none is above it.
		/// </summary>
		public int GetTargetPowerMultiplierIndex(int levelModifier = 0) {
			int index = Setup.PowerMultiplierLevels.Count;
			for(int i=0; i<Setup.PowerMultiplierLevels.Count; i++) {
				if(CurrentLevel + 1 + levelModifier < Setup.PowerMultiplierLevels.ElementAt(i)) {
					index = i;
					break;
				}
			}

			return index;
		}

		public void Init() {
			if(!isLoaded) {
				// Writes the field directly, so unlike the getter it loads without saving back.
				currentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
				isLoaded = true;
			}
			isDirtyPower = true;
			isDirtyPrice = true;
			isDirtyNextPower = true;
		}

		public void Reset () {
			// Re-reads the stored level unconditionally, discarding any in-memory level.
			currentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
			isLoaded = true;
			isDirtyPower = true;
			isDirtyPrice = true;
			isDirtyNextPower = true;
		}
	}

	[Serializable]
	public class BlockUpgradeDetails
	{
		public int BlockObjectLevel;
		public int RequiredUserLevel;
	}


	[Serializable]
	public class UpgradeableItemSetup : ScriptableObject {
		public string SaveKey;

		[Header("Settings")]
		public int DefaultLevel = -1;
		public int MaxLevel = 10;
		public double PriceBaseValue = 100;
		public double PriceMultiplier = 1.1;

		public double PowerBaseValue = 100;
		public double PowerIncreaseValue = 100;

		public bool IsPriceExponential = true;
		public bool IsPowerExponential = false;

		public List<int> PowerMultiplierLevels;

		public string TextFormat = "{0}";

		public List<BlockUpgradeDetails> BlockUpgradeDetails;
	}
}
