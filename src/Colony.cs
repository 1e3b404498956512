using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// The colony's own state: its name and location, the game time, and the indicators and
	/// figures that are recalculated once per tick.
	/// </summary>
	public class Colony : Singleton<Colony>
	{
		/// <summary>
		/// Recalculation period, in real seconds, so a fast game speed does not recalculate more
		/// often.
		/// </summary>
		private const float TickPeriod = 1.0f;

		private const float MaxPrestige = 500.0f;

		private string mName = string.Empty;
		private int mLatitude;
		private int mLongitude;
		private double mGameTime;

		/// <summary>
		/// Prestige earned from visitors; the structures' prestige is added on top every tick.
		/// </summary>
		private int mEarnedPrestige;

		private Indicator mPrestigeIndicator;
		private Indicator mWelfareIndicator;
		private float mDisasterInterceptionChance;
		private bool mLowOnFood;

		/// <summary>
		/// Starts at the tick period, so the first update already fills the indicators.
		/// </summary>
		private float mTimeSinceTick = TickPeriod;

		public Colony()
		{
			mPrestigeIndicator = new Indicator(StringList.get("prestige"), ResourceList.StaticIcons.Prestige, IndicatorType.Normal, 0.0f, MaxPrestige);
			mWelfareIndicator = new Indicator(StringList.get("welfare"), ResourceList.StaticIcons.Welfare, IndicatorType.Normal, 0.0f, 100.0f);
		}

		/// <summary>
		/// timeStep is scaled by the game speed and advances the game time; the tick runs on the
		/// unscaled step.
		/// </summary>
		public void update(float timeStep, float unscaledTimeStep)
		{
			mGameTime += timeStep;

			mTimeSinceTick += unscaledTimeStep;
			if (mTimeSinceTick >= TickPeriod)
			{
				tick();
				mTimeSinceTick = 0.0f;
			}
		}

		/// <summary>
		/// Prestige is the structures' prestige plus what visitors have earned, capped at the
		/// maximum. Welfare is the share of characters in good status, as a percentage. The colony
		/// is low on food when there are fewer meals than humans.
		/// </summary>
		private void tick()
		{
			mPrestigeIndicator.setValue(Mathf.Min(Module.calculateTotalPrestige() + mEarnedPrestige, MaxPrestige));
			mWelfareIndicator.setValue(Character.calculateOverallStatus() * 100.0f);
			mDisasterInterceptionChance = Module.calculateDisasterInterceptionChance();
			mLowOnFood = Resource.getCountOfType(ResourceTypeList.MealInstance) < Character.getHumanCount();
		}

		public void addPrestige(int prestige)
		{
			mEarnedPrestige += prestige;
		}

		public Indicator getPrestigeIndicator()
		{
			return mPrestigeIndicator;
		}

		public Indicator getWelfareIndicator()
		{
			return mWelfareIndicator;
		}

		/// <summary>
		/// Chance that a disaster is detected in advance or a meteor intercepted, from the operated
		/// telescopes.
		/// </summary>
		public float getDisasterInterceptionChance()
		{
			return mDisasterInterceptionChance;
		}

		public bool isLowOnFood()
		{
			return mLowOnFood;
		}

		public int getColonistCount()
		{
			return Character.getCountOfType<Colonist>();
		}

		public double getGameTime()
		{
			return mGameTime;
		}

		public string getName()
		{
			return mName;
		}

		public void setName(string name)
		{
			mName = name;
		}

		public bool isValidName()
		{
			return mName.Trim().Length > 0;
		}

		public int getLatitude()
		{
			return mLatitude;
		}

		public void setLatitude(int latitude)
		{
			mLatitude = latitude;
		}

		public int getLongitude()
		{
			return mLongitude;
		}

		public void setLongitude(int longitude)
		{
			mLongitude = longitude;
		}

		/// <summary>
		/// The name is written first: the save list reads it as the first "name" under "colony".
		/// </summary>
		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			Serialization.serializeString(node, "name", mName);
			Serialization.serializeInt(node, "latitude", mLatitude);
			Serialization.serializeInt(node, "longitude", mLongitude);
			Serialization.serializeDouble(node, "game-time", mGameTime);
			Serialization.serializeInt(node, "earned-prestige", mEarnedPrestige);
		}

		public void deserialize(XmlNode node)
		{
			mName = Serialization.deserializeString(node["name"]);
			mLatitude = Serialization.deserializeInt(node["latitude"]);
			mLongitude = Serialization.deserializeInt(node["longitude"]);
			mGameTime = Serialization.deserializeDouble(node["game-time"]);
			mEarnedPrestige = Serialization.deserializeInt(node["earned-prestige"]);
		}
	}
}
