/*
 * Schedules the arrival of colonist, merchant and visitor ships and picks the module each one
 * lands on. update counts down a fixed interval and calls tick each time it expires, passing that
 * interval as the step. tick advances one timer per ship kind; when a timer passes its period, it
 * is reset and a spawn is attempted. A separate intruder countdown marks the next colonist or
 * visitor ship that spawns after it goes negative. The timers and permissions are saved as one XML
 * node.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class LandingShipManager : Singleton<LandingShipManager>
	{
		/// <summary>
		/// Because tick always receives this fixed step, periods are in game seconds whatever the
		/// frame rate.
		/// </summary>
		private const float TickTime = 1.1372f;

		private float mTimeSinceLastVisitorLanding;

		private float mTimeSinceLastColonistLanding;

		private float mTimeSinceLastMerchantLanding;

		private float mTickTime = TickTime;

		private float mTimeToNextIntruder = 4200f;

		private LandingPermissions mLandingPermissions = new LandingPermissions();

		public void update(float timeStep)
		{
			this.mTickTime -= timeStep;
			if (this.mTickTime <= 0f)
			{
				this.tick(TickTime);
				// Any overshoot past zero is dropped, not carried into the next interval.
				this.mTickTime = TickTime;
			}
		}

		private void tick(float timeStep)
		{
			// During a disaster no timer advances, so they pause rather than pile up.
			if (Singleton<DisasterManager>.getInstance().anyInProgress())
			{
				return;
			}
			int colonistCount = Character.getCountOfType<Colonist>();
			float prestige = Singleton<Colony>.getInstance().getPrestigeIndicator().getRatio();
			float welfare = Singleton<Colony>.getInstance().getWelfareIndicator().getRatio();
			// Each factor runs from 1.25 at ratio 0 to 0.75 at ratio 1, with the character factor
			// saturating at 400 characters. Full prestige and welfare with 400 or more characters
			// give 0.75³ ≈ 0.42, while all zeros give 1.25³ ≈ 1.95.
			float periodMultiplier = 1f;
			periodMultiplier *= 1.25f - prestige * 0.5f;
			periodMultiplier *= 1.25f - welfare * 0.5f;
			periodMultiplier *= 1.25f - Mathf.Clamp01(Character.getCount() * 0.0025f) * 0.5f;
			float challengePeriodModifier = this.getChallengePeriodModifier();
			periodMultiplier *= challengePeriodModifier;
			float colonistPeriodMultiplier = 1f;
			// Past 300 colonists, the colonist period doubles for each extra hundred: 400
			// colonists gives 2 and 500 gives 4.
			if (colonistCount > 300)
			{
				float extraHundreds = (colonistCount - 300) * 0.01f;
				colonistPeriodMultiplier *= Mathf.Pow(2f, extraHundreds);
			}
			bool peopleMayLand = this.mLandingPermissions.areColonistsAllowed() || this.mLandingPermissions.areVisitorsAllowed();
			// The countdown runs at a rate scaled from 1 at prestige 0 to 4 at prestige 1, and
			// only when some people may land, intruders are not disabled and prestige beats the
			// planet's minimum.
			if (peopleMayLand && !Singleton<ChallengeManager>.getInstance().isGameplayModifierActive(GameplayModifierType.DisableIntruders) && prestige > PlanetManager.getCurrentPlanet().getIntruderMinPrestige())
			{
				this.mTimeToNextIntruder -= timeStep * Mathf.Lerp(1f, 4f, prestige);
			}
			// The base periods are 240 s for colonists, 540 s for merchants and 300 s for
			// visitors. A timer advances only while its conditions hold.
			if (welfare > 0.5f && this.mLandingPermissions.areColonistsAllowed())
			{
				this.mTimeSinceLastColonistLanding += timeStep;
				if (this.mTimeSinceLastColonistLanding > 240f * periodMultiplier * colonistPeriodMultiplier)
				{
					this.mTimeSinceLastColonistLanding = 0f;
					this.trySpawnColonistShip();
				}
			}
			if (this.mLandingPermissions.areMerchantsAllowed())
			{
				this.mTimeSinceLastMerchantLanding += timeStep;
				if (this.mTimeSinceLastMerchantLanding > 540f * periodMultiplier)
				{
					this.mTimeSinceLastMerchantLanding = 0f;
					this.trySpawnMerchantShip();
				}
			}
			bool visitorRequirementsDisabled = Singleton<ChallengeManager>.getInstance().isGameplayModifierActive(GameplayModifierType.DisableVisitorRequirements);
			// Visitors need prestige above 0.075 and welfare above 0.5 unless a challenge waives
			// these requirements.
			bool visitorRequirementsMet = prestige > 0.075f && welfare > 0.5f;
			if ((visitorRequirementsMet || visitorRequirementsDisabled) && this.mLandingPermissions.areVisitorsAllowed())
			{
				this.mTimeSinceLastVisitorLanding += timeStep;
				if (this.mTimeSinceLastVisitorLanding > 300f * periodMultiplier)
				{
					this.mTimeSinceLastVisitorLanding = 0f;
					this.trySpawnVisitorShip();
				}
			}
		}

		/// <summary>
		/// A ShipFrequency value f is clamped to 0.1..100 and inverted, so f = 2 halves every
		/// period and f = 0.1 makes them ten times longer.
		/// </summary>
		private float getChallengePeriodModifier()
		{
			ChallengeManager challengeManager = Singleton<ChallengeManager>.getInstance();
			float result = 1f;
			GameplayModifier gameplayModifier = challengeManager.getGameplayModifier(GameplayModifierType.ShipFrequency);
			if (gameplayModifier != null)
			{
				result = 1f / Mathf.Clamp(gameplayModifier.getFloat(), 0.1f, 100f);
			}
			return result;
		}

		/// <summary>
		/// If no module fits the requested size, nothing spawns.
		/// </summary>
		public void generateVisitorEvent(VisitorEvent visitorEvent)
		{
			LandingShip.Size shipSize = visitorEvent.getShipSize();
			Module module = findLandingModule(shipSize);
			if (module != null)
			{
				VisitorShip visitorShip = (VisitorShip)LandingShip.create<VisitorShip>(module, shipSize, visitorEvent.getVisitorEventType().getShipType());
				visitorShip.setVisitorEvent(visitorEvent);
			}
		}

		/// <summary>
		/// Large is chosen on a coin flip, and only when a starport is available. The second search
		/// starts from a new random point, so it may pick a different module.
		/// </summary>
		public void trySpawnColonistShip()
		{
			LandingShip.Size size = LandingShip.Size.Regular;
			if (findLandingModule(LandingShip.Size.Large) != null)
			{
				size = ((UnityEngine.Random.Range(0, 2) != 0) ? LandingShip.Size.Large : LandingShip.Size.Regular);
			}
			Module module = findLandingModule(size);
			if (module != null)
			{
				LandingShip landingShip = LandingShip.create<ColonistShip>(module, size, VisitorShipType.Count);
				// The intruder mark goes only on a ship that actually spawned, and it restarts the
				// countdown.
				if (this.mTimeToNextIntruder < 0f)
				{
					this.resetIntruderTimer();
					landingShip.setIntruders();
				}
			}
		}

		/// <summary>
		/// Adds to the planet's base count according to how far prestige exceeds the planet
		/// minimum: +1 past 0.1, +3 in total past 0.3 and +6 past 0.5. For example, a minimum of
		/// 0.2 and prestige of 0.6 give 0.4 above the minimum, so the result is base + 3.
		/// </summary>
		public static int getExtraIntruders()
		{
			Planet currentPlanet = PlanetManager.getCurrentPlanet();
			float prestige = Singleton<Colony>.getInstance().getPrestigeIndicator().getRatio();
			float prestigeAboveMinimum = prestige - currentPlanet.getIntruderMinPrestige();
			int extraIntruders = currentPlanet.getExtraIntruders();
			if (prestigeAboveMinimum > 0.1f)
			{
				extraIntruders++;
			}
			if (prestigeAboveMinimum > 0.3f)
			{
				extraIntruders += 2;
			}
			if (prestigeAboveMinimum > 0.5f)
			{
				extraIntruders += 3;
			}
			return extraIntruders;
		}

		private void resetIntruderTimer()
		{
			// Gives 2400..6000 units of countdown, which tick consumes at 1 to 4 per second.
			this.mTimeToNextIntruder = 4200f + UnityEngine.Random.Range(-1800f, 1800f);
		}

		public void trySpawnMerchantShip()
		{
			LandingShip.Size size = LandingShip.Size.Regular;
			if (findLandingModule(LandingShip.Size.Large) != null)
			{
				size = ((UnityEngine.Random.Range(0, 2) != 0) ? LandingShip.Size.Large : LandingShip.Size.Regular);
			}
			Module module = findLandingModule(size);
			if (module != null)
			{
				LandingShip.create<MerchantShip>(module, size, VisitorShipType.Count);
			}
		}

		public void trySpawnVisitorShip()
		{
			// A starport must be built even when a Regular ship is rolled.
			ModuleType starportType = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeStarport>();
			if (Module.isModuleTypeBuilt(starportType))
			{
				LandingShip.Size size = (UnityEngine.Random.Range(0, 2) != 0) ? LandingShip.Size.Large : LandingShip.Size.Regular;
				Module module = findLandingModule(size);
				if (module != null)
				{
					LandingShip landingShip = LandingShip.create<VisitorShip>(module, size, VisitorShipType.Count);
					if (this.mTimeToNextIntruder < 0f)
					{
						this.resetIntruderTimer();
						landingShip.setIntruders();
					}
				}
			}
		}

		/// <summary>
		/// The search starts from the random point randFlatVector(1000). Large ships need a
		/// starport. Regular ships try a landing pad first and then a starport, and the result is
		/// null if both searches come back null.
		/// </summary>
		public static Module findLandingModule(LandingShip.Size size)
		{
			Vector3 from = MathUtil.randFlatVector(1000f);
			if (size == LandingShip.Size.Large)
			{
				return Module.findOperational(from, ModuleType.FlagStarport, 0);
			}
			Module module = Module.findOperational(from, ModuleType.FlagLandingPad, 0);
			if (module == null)
			{
				module = Module.findOperational(from, ModuleType.FlagStarport, 0);
			}
			return module;
		}

		public void serialize(XmlNode rootNode, string name)
		{
			// The keys must match deserialize.
			XmlNode xmlNode = Serialization.createNode(rootNode, "ship-manager", name);
			Serialization.serializeFloat(xmlNode, "time-since-last-colonist-landing", this.mTimeSinceLastColonistLanding);
			Serialization.serializeFloat(xmlNode, "time-since-last-visitor-landing", this.mTimeSinceLastVisitorLanding);
			Serialization.serializeFloat(xmlNode, "time-since-last-merchant-landing", this.mTimeSinceLastMerchantLanding);
			Serialization.serializeFloat(xmlNode, "time-to-next-intruder", this.mTimeToNextIntruder);
			this.mLandingPermissions.serialize(xmlNode, "landing-permissions");
		}

		public void deserialize(XmlNode node)
		{
			this.mTimeSinceLastColonistLanding = Serialization.deserializeFloat(node["time-since-last-colonist-landing"]);
			this.mTimeSinceLastVisitorLanding = Serialization.deserializeFloat(node["time-since-last-visitor-landing"]);
			this.mTimeSinceLastMerchantLanding = Serialization.deserializeFloat(node["time-since-last-merchant-landing"]);
			this.mTimeToNextIntruder = Serialization.deserializeFloat(node["time-to-next-intruder"]);
			this.mLandingPermissions.deserialize(node["landing-permissions"]);
		}

		public LandingPermissions getLandingPermissions()
		{
			return this.mLandingPermissions;
		}
	}
}
