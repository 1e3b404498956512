/*
 * Holds one GUI gauge: a value against a maximum (the minimum is 0), a type that decides how it is
 * shown, and four ratio thresholds that sort the value into IndicatorLevel bands. Game code pushes
 * numbers in with setValue, setMax, increase and decrease, and the GUI reads derived output back.
 * getLevel feeds the colour, sign severity, level text and the low checks, getText feeds the
 * tooltip, and getRatio or getUiRatio fill the bar. PowerGrid, WaterGrid, OxygenBalance and Cargo
 * may exceed the maximum, which turns them red instead of making them invalid. Tooltips are cached
 * and rebuilt only when the shown value changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Class for controlling indicators in GUI.
	public class Indicator
	{
		/// <summary>
		/// Sentinel below zero, so bounded types fail isValidValue with it; it also seeds
		/// mTooltipValue.
		/// </summary>
		public const float InvalidValue = -1.0f;
		
		/// <summary>
		/// getIcon() draws only the first icon; the indexed getIcon and getIconCount expose the
		/// rest.
		/// </summary>
		private List<Texture2D>		mIcons = new List<Texture2D>();
		private string				mName;
		private float				mValue; // Current value.
		private float				mMax; // Maximum value. Min is always 0.
		private IndicatorType		mType;
		/// <summary>
		/// Four ascending thresholds on value/max; getLevel walks them in order, so they must stay
		/// sorted for the bands to mean anything.
		/// </summary>
		private float[]				mLevels; // e.g. under 25% is ExtremelyLow, Under 50% is VeryLow...
		private IndicatorOrientation mOrientation;
		private SignType			mSignType = SignType.Unknown;
		/// <summary>
		/// Cached result of generateTooltip, together with the value it was built from; getTooltip
		/// compares the two to decide whether to rebuild.
		/// </summary>
		private string				mTooltip;
		private float				mTooltipValue = InvalidValue;
	
		// Constructor.
		public Indicator(string name, Texture2D icon, IndicatorType type = IndicatorType.Normal, float value = 0.0f, float max = 1.0f, SignType sign = SignType.Unknown)
		{
			mType = type;
			mName = name;
			mMax = max;
			mValue = value;

			// A null icon leaves the list empty, so getIcon() returns null for non-Time types;
			// setIcon and addIcon do not make this check.
			if (icon != null)
			{
				mIcons.Add(icon);
			}
			
			// Defaults: below 25% of max is ExtremelyLow, below 50% VeryLow, below 75% Low, below
			// 90% Suboptimal, otherwise Optimal.
			mLevels = new float[4];
			mLevels[0] = 0.25f;
			mLevels[1] = 0.50f;
			mLevels[2] = 0.75f;
			mLevels[3] = 0.90f;

			mSignType = sign;
		}
		
		/// <summary>
		/// Overwrites the thresholds without checking their order; callers must pass ascending
		/// ratios.
		/// </summary>
		public void setLevels(float level0, float level1, float level2, float level3)
		{
			mLevels[0] = level0;
			mLevels[1] = level1;
			mLevels[2] = level2;
			mLevels[3] = level3;
		}

		public void setOrientation(IndicatorOrientation orientation)
		{
			mOrientation = orientation;
		}
		
		public void setName(string value)
		{
			mName = value;
		}

		public void setValue(float value)
		{
			mValue = value;
		}

		public void setIcon(Texture2D icon)
		{
			mIcons.Clear();
			mIcons.Add(icon);
		}

		public void setMax(float max)
		{
			mMax = max;
		}
		
		/// <summary>
		/// Returns the internal array itself, so a caller's writes change this indicator's bands.
		/// </summary>
		public float[] getLevels()
		{
			return mLevels;
		}

		public string getName()
		{
			return mName;
		}

		public float getValue()
		{
			return mValue;
		}

		public float getMax()
		{
			return mMax;
		}
		
		public IndicatorType getType()
		{
			return mType;
		}
		
		// Decrease value by some amount. Clamps to 0. Returns true if indicator is empty (value == 0).
		public bool decrease(float amount)
		{
			// Returns true only when the subtraction goes below zero and is clamped: value 2 minus
			// 3 gives 0 and true, but minus exactly 2 gives 0 and false.
			if (isValidValue())
			{
				mValue -= amount;
				if (mValue < 0.0f)
				{
					mValue = 0.0f;
					return true;
				}
			}
			else
			{
				// An out-of-range value is pulled back into 0..max and the amount is not applied.
				mValue = Mathf.Clamp(mValue, 0.0f, mMax); // Just in case.
				Debug.LogWarning("Trying to decrease invalid indicator: " + mName);
			}
			
			return false;
		}
		
		// Increase value by some amount. Clamps to max value. Returns true if it's maxed out.
		public bool increase(float amount)
		{
			// Works like decrease: value 9 of max 10 plus 2 clamps to 10 and returns true, while
			// plus 1 lands on 10 and returns false.
			if (isValidValue())
			{
				mValue += amount;
				if (mValue > mMax)
				{
					mValue = mMax;
					return true;
				}
			}
			else
			{
				mValue = Mathf.Clamp(mValue, 0.0f, mMax); // Just in case.
				Debug.LogWarning("Trying to increase invalid indicator: " + mName);
			}
			
			return false;
		}

		// Returns indicator color based on its level.
		public Color getColor()
		{
			// These types never show a warning colour.
			if (mType == IndicatorType.Time || mType == IndicatorType.Progress || mType == IndicatorType.Storage)
			{
				return GuiStyles.UiColorMain;
			}
			else if (mType == IndicatorType.PowerGrid || mType == IndicatorType.WaterGrid || mType == IndicatorType.OxygenBalance || mType == IndicatorType.Cargo)
			{
				// Grid-like types turn red only when the value exceeds capacity, e.g. 120 against
				// a max of 100.
				return mValue > mMax ? GuiStyles.UiColorExtremelyLow : GuiStyles.UiColorMain;
			}

			IndicatorLevel level = getLevel();
			// Cloud cover inverts the scale because little cover is good: ExtremelyLow gets the
			// main colour, and Suboptimal and Optimal get the warning colour.
			if (mType == IndicatorType.CloudCover)
			{
				if (level == IndicatorLevel.ExtremelyLow)
				{
					return GuiStyles.UiColorMain;
				}
				else if (level == IndicatorLevel.VeryLow)
				{
					return GuiStyles.UiColorLow;
				}
				else if (level == IndicatorLevel.Low)
				{
					return GuiStyles.UiColorVeryLow;
				}
				else
				{
					// Invalid also lands here and gets the warning colour.
					return GuiStyles.UiColorExtremelyLow;
				}
			}
			else
			{
				if (level == IndicatorLevel.ExtremelyLow)
				{
					return GuiStyles.UiColorExtremelyLow;
				}
				else if (level == IndicatorLevel.VeryLow)
				{
					return GuiStyles.UiColorVeryLow;
				}
				else if (level == IndicatorLevel.Low)
				{
					return GuiStyles.UiColorLow;
				}
				else
				{
					// Suboptimal, Optimal and Invalid all get the main colour.
					return GuiStyles.UiColorMain;
				}
			}
		}
		
		// Get level of indicator.
		public IndicatorLevel getLevel()
		{
			if (!isValidValue())
			{
				return IndicatorLevel.Invalid;
			}
			
			// Bounded types are already in 0..max here, while grid types can give a ratio above 1,
			// which falls through to Optimal. With the default thresholds, 30 of 100 gives 0.3,
			// which is not below 0.25 but is below 0.5, so the level is VeryLow.
			float ratio = mValue / mMax;
			
			if (ratio < mLevels[0])
			{
				return IndicatorLevel.ExtremelyLow;
			}
			else if (ratio < mLevels[1])
			{
				return IndicatorLevel.VeryLow;
			}
			else if (ratio < mLevels[2])
			{
				return IndicatorLevel.Low;
			}
			else if (ratio < mLevels[3])
			{
				return IndicatorLevel.Suboptimal;
			}
			else
			{
				return IndicatorLevel.Optimal;
			}
		}

		public Sign.Severity getSignSeverity()
		{
			IndicatorLevel level = getLevel();

			switch (level)
			{
				case IndicatorLevel.ExtremelyLow:
					return Sign.Severity.Critical;
				case IndicatorLevel.VeryLow:
					return Sign.Severity.High;
				// Low, Suboptimal, Optimal and Invalid all map to Low severity.
				default:
					return Sign.Severity.Low;
			}
		}
		
		// Get level of string text.
		public string getLevelString()
		{
			IndicatorLevel level = getLevel();

			// Condition indicators use quality words for the same bands in place of the level
			// words.
			if (mType == IndicatorType.Condition)
			{
				switch (level)
				{
					case IndicatorLevel.Optimal:
						return StringList.get("excellent");
					case IndicatorLevel.Suboptimal:
						return StringList.get("good");
					case IndicatorLevel.Low:
						return StringList.get("decent");
					case IndicatorLevel.VeryLow:
						return StringList.get("poor");
					case IndicatorLevel.ExtremelyLow:
						return StringList.get("very_poor");
				}
			}
			else
			{
				switch (level)
				{
					case IndicatorLevel.Optimal:
						return StringList.get("optimal");
					case IndicatorLevel.Suboptimal:
						return StringList.get("suboptimal");
					case IndicatorLevel.Low:
						return StringList.get("low");
					case IndicatorLevel.VeryLow:
						return StringList.get("very_low");
					case IndicatorLevel.ExtremelyLow:
						return StringList.get("extremely_low");
				}
			}
			
			// Reached only for Invalid, which has no text.
			return string.Empty;
		}
		
		// Check if level is less than or equals reference level.
		public bool isLessOrEquals(IndicatorLevel refLevel)
		{
			IndicatorLevel valueLevel = getLevel();
			// Compares the enum's underlying values, so the result follows IndicatorLevel's
			// declaration order, including where Invalid sits in it.
			return valueLevel <= refLevel;
		}

		public bool isExtremelyLow()
		{
			IndicatorLevel level = getLevel();
			return level == IndicatorLevel.ExtremelyLow;
		}

		public bool isLow()
		{
			IndicatorLevel level = getLevel();
			return level == IndicatorLevel.ExtremelyLow || level == IndicatorLevel.VeryLow || level == IndicatorLevel.Low;
		}
		
		public bool isVeryLow()
		{
			IndicatorLevel level = getLevel();
			return level == IndicatorLevel.ExtremelyLow || level == IndicatorLevel.VeryLow;
		}
		
		public bool isMaxedOut()
	    {
	        // Unlike getLevel these compare raw values, so they also work for grid types that are
	        // over max.
	        return mValue >= mMax;
	    }

	    public bool isMin()
	    {
	        return mValue <= 0.0f;
	    }

		// Get icon.
		public Texture2D getIcon()
		{
			// For Time the value is a fraction of a day: below 0.5 shows the day icon and from 0.5
			// the night icon, ignoring the icon list.
			if (mType == IndicatorType.Time)
			{
				if (mValue < 0.5f)
				{
					return ResourceList.StaticIcons.Day;
				}
				else
				{
					return ResourceList.StaticIcons.Night;
				}
			}
			else if (mIcons.Count > 0)
			{
				return mIcons[0];
			}
			else
			{
				return null;
			}
		}
		
		// Check if indicator has valid value.
		public bool isValidValue()
		{
			// These types may hold values over max (an overload), so any value counts as valid and
			// getLevel never reports Invalid for them.
			if (mType == IndicatorType.PowerGrid || mType == IndicatorType.WaterGrid || mType == IndicatorType.OxygenBalance || mType == IndicatorType.Cargo)
			{
				return true;
			}
			return mValue >= 0.0f && mValue <= mMax;
		}
		
		// Get value converted to a text.
		public string getText()
		{
			string text = string.Empty;
		
			if (mType == IndicatorType.Normal || mType == IndicatorType.Cargo || mType == IndicatorType.OxygenBalance)
			{
				// Display actual values: 10 / 20
				if (mMax != 1.0f)
				{
					text += (int)(mValue) + " / " + (int)(mMax);
				}
			}
			else if (mType == IndicatorType.Oxygen)
			{
				// Scaled by 22 and rounded: a value of 0.5 shows as 11%.
				text += Mathf.RoundToInt(mValue * 22.0f) + "%";
			}
			else if (mType == IndicatorType.PowerGrid || mType == IndicatorType.WaterGrid || mType == IndicatorType.Storage)
			{
				text += Util.gridResourceToString(Mathf.RoundToInt(mValue)) + " / " + Util.gridResourceToString(Mathf.RoundToInt(mMax));
			}
			else if (mType == IndicatorType.Condition)
			{
				text += getLevelString();
			}
			else if (mType == IndicatorType.Progress)
			{
				// Uses max as the whole: 3 of 12 shows 25%.
				text += Mathf.RoundToInt(100.0f * mValue / mMax) + "%";
			}
			else if (mType == IndicatorType.InterceptionChance)
			{
				text += Mathf.RoundToInt(mValue * 100.0f) + "%";
			}
			// Types not listed here, such as Wind, CloudCover and Time, give an empty string.
			return text;
		}

		private string generateTooltip()
		{
			// Wind, cloud cover, the grids and time build their own text; other types fall back to
			// the name plus getText, or to the name alone when that text is empty.
			if (mType == IndicatorType.Wind)
			{
				return mName + " " + getWindMs(mValue) + " m/s";
			}
			if (mType == IndicatorType.CloudCover)
			{
				return mName + " " + getCloudCoverPercentage(mValue) + "%";
			}
			if (mType == IndicatorType.PowerGrid)
			{
				string powerTooltip = StringList.get("power_grid_tooltip", Util.powerToString(Mathf.RoundToInt(mValue)), Util.powerToString(Mathf.RoundToInt(mMax)));
				if (mValue > mMax)
				{
					powerTooltip += " (" + StringList.get("overloaded") + ")";
				}
				return powerTooltip;
			}
			if (mType == IndicatorType.WaterGrid)
			{
				string waterTooltip = StringList.get("water_grid_tooltip", Util.gridResourceToString(Mathf.RoundToInt(mValue)), Util.gridResourceToString(Mathf.RoundToInt(mMax)));
				if (mValue > mMax)
				{
					waterTooltip += " (" + StringList.get("overloaded") + ")";
				}
				return waterTooltip;
			}
			if (mType == IndicatorType.OxygenBalance)
			{
				string oxygenTooltip = StringList.get("oxygen_balance_tooltip", Mathf.RoundToInt(mValue).ToString(), Mathf.RoundToInt(mMax).ToString());
				if (mValue > mMax)
				{
					oxygenTooltip += " (" + StringList.get("overloaded") + ")";
				}
				return oxygenTooltip;
			}
			if (mType == IndicatorType.Time)
			{
				// Counts whole days elapsed: game time divided by the length of one day,
				// truncated.
				int day = ((int)(Colony.getInstance().getGameTime() / EnvironmentManager.getInstance().getTime1Day()));
				return StringList.get("time_tooltip", day, getTimeHour(mValue));
			}
			string text = getText();
			if (text.Length > 0)
			{
				return mName + ": " + getText();
			}
			return mName;
		}

		private int getTimeHour(float value)
		{
			// Shifts the day fraction by six hours and wraps it: 0 gives hour 6, and 0.75 gives 24
			// mod 24 = 0.
			return ((int)((value * 24.0f + 6.0f) % 24.0f));
		}

		private int getWindMs(float value)
		{
			// Truncates after scaling: 0.5 gives 30.
			return ((int)(value * 60.0f));
		}

		private int getCloudCoverPercentage(float value)
		{
			return Mathf.RoundToInt(value * 100.0f);
		}

		public string getTooltip()
		{
			// Wind, cloud cover and time reuse the cache while the rounded number shown is
			// unchanged, so small drifts don't rebuild the string.
			if (mType == IndicatorType.Wind && getWindMs(mTooltipValue) == getWindMs(mValue) && mTooltip != null)
			{
				return mTooltip;
			}
			if (mType == IndicatorType.CloudCover && getCloudCoverPercentage(mTooltipValue) == getCloudCoverPercentage(mValue) && mTooltip != null)
			{
				return mTooltip;
			}
			if (mType == IndicatorType.Time && getTimeHour(mTooltipValue) == getTimeHour(mValue) && mTooltip != null)
			{
				return mTooltip;
			}
			// Other types reuse it only for an exactly equal value, and PowerGrid and WaterGrid
			// are rebuilt on every call. The null check forces a build on the first call.
			if (mType != IndicatorType.PowerGrid && mType != IndicatorType.WaterGrid && mTooltipValue == mValue && mTooltip != null)
			{
				return mTooltip;
			}
			mTooltip = generateTooltip();
			mTooltipValue = mValue;
			return mTooltip;
		}

		// Get ratio of current to max between 0 and 1 clamped.
		public float getRatio()
		{
			// Zero max is checked first so it is never divided by; invalid values also give an
			// empty bar, and grid types over max are clamped to a full one.
			if (mMax == 0.0f || !isValidValue())
			{
				return 0.0f;
			}
			
			float value = mValue / mMax;
			return Mathf.Clamp01(value);
		}

		public float getUiRatio()
		{
			if (mType == IndicatorType.Time)
			{
				// Time's bar restarts every half day, so it fills once across the day and again
				// across the night: 0.75 gives 0.25 * 2 = 0.5.
				return (mValue % 0.5f) * 2.0f;
			}
			else
			{
				return getRatio();
			}
		}

		public SignType getSignType()
		{
			return mSignType;
		}

		public IndicatorOrientation getOrientation()
		{
			return mOrientation;
		}
		
		// Clear all icons.
		public void clearIcons()
		{
			mIcons.Clear();
		}
		
		public void addIcon(Texture2D icon)
		{
			mIcons.Add(icon);
		}
		
		public int getIconCount()
		{
			return mIcons.Count;
		}
		
		public Texture2D getIcon(int i)
		{
			if (mType == IndicatorType.Time)
			{
				// Time ignores the index and returns the day or night icon.
				return getIcon();
			}
			return mIcons[i];
		}
	};
} // namespace Planetbase
