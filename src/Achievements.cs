/*
 * Defines the achievement conditions and the registry that holds them. Each concrete class answers
 * check() by querying live game state through singletons and static lookups (profile, characters,
 * modules, resources, planet and challenge managers), and takes its scope from one of three
 * intermediate base classes. The achievement objects hold no fields, so a result depends only on
 * the state at the moment check() is called. AchievementList creates one instance of every
 * concrete class in this file and adds it to its TypeList.
 */
using System.Collections.Generic;
using UnityEngine;
using Planetbase;

namespace Planetbase
{
	// Base types
	public abstract class Achievement
	{
		/// <summary>
		/// Evaluated from scratch on every call; nothing is cached, so a true result can turn false
		/// again if the game state changes.
		/// </summary>
		public abstract bool check();
		/// <summary>
		/// Fixed per base class below, which groups achievements into global, main game and
		/// challenge sets.
		/// </summary>
		public abstract AchievementScope getScope();
	}

	/// <summary>
	/// The global achievements in this file read the player's Profile rather than the running
	/// colony.
	/// </summary>
	public abstract class GlobalAchievement : Achievement
	{
		public override AchievementScope getScope()
		{
			return AchievementScope.AchievementScopeGlobal;
		}
	}

	public abstract class GameAchievement : Achievement
	{
		public override AchievementScope getScope()
		{
			return AchievementScope.AchievementScopeMainGame;
		}
	}

	public abstract class ChallengeAchievement : Achievement
	{
		public override AchievementScope getScope()
		{
			return AchievementScope.AchievementScopeChallenges;
		}
	}

	// Global achievements
	public class AchievementPlanetaryApprentice : GlobalAchievement
	{
		public override bool check()
		{
			// Passes once the profile records the tutorial as completed, whatever game is
			// currently loaded.
			return Singleton<Profile>.getInstance().isTutorialCompleted();
		}
	}

	// Game achievements
	public class AchievementLinkToTheFuture : GameAchievement
	{
		public override bool check()
		{
			return Connection.anyBuilt();
		}
	}

	public class AchievementSpaceFarmer : GameAchievement
	{
		public override bool check()
		{
			// Strictly greater, so exactly 20 vegetables fails and 21 passes.
			return Resource.getTotalAmounts().getAmount(ResourceTypeList.VegetablesInstance) > 20;
		}
	}

	public class AchievementCapitalist : GameAchievement
	{
		public override bool check()
		{
			// 1 * 1000 is 1000 and the test is strict, so 1000 coins fails and 1001 passes.
			return Resource.getTotalAmounts().getAmount(ResourceTypeList.CoinsInstance) > 1 * 1000;
		}
	}

	public class AchievementCyberMiner : GameAchievement
	{
		public override bool check()
		{
			// Both parts must hold: at least 6 characters with the Driller specialization and at
			// least 2 mines that are operational; mines that are not operational are not counted.
			return Character.getCountOfSpecialization(SpecializationList.find<Driller>()) >= 6 && Module.getOperationalCountOfType(ModuleTypeList.find<ModuleTypeMine>()) >= 2;
		}
	}

	public class AchievementRoboColony : GameAchievement
	{
		public override bool check()
		{
			int colonistCount = Character.getCountOfType<Colonist>();
			int botCount = Character.getCountOfType<Bot>();
			// Bots are compared with colonists, not with the whole population, and multiplying
			// avoids a division. With 100 colonists, 26 bots gives 104 > 100 and passes, while 25
			// bots gives 100 > 100 and fails.
			return colonistCount >= 100 && botCount * 4 > colonistCount; // Over 25% bots
		}
	}

	public class AchievementHighSpirits : GameAchievement
	{
		public override bool check()
		{
			int colonistCount = Character.getCountOfType<Colonist>();
			// The 100-colonist floor keeps a small colony with high welfare from qualifying; the
			// ratio must be at least 0.95.
			return colonistCount >= 100 && Singleton<Colony>.getInstance().getWelfareIndicator().getRatio() >= 0.95f; // 95%
		}
	}

	public class AchievementStargazer : GameAchievement
	{
		public override bool check()
		{
			return Module.getOperationalCountOfType(ModuleTypeList.find<ModuleTypeTelescope>()) >= 5;
		}
	}

	public class AchievementSteelDome : GameAchievement
	{
		public override bool check()
		{
			// All three counts must be at least 3: two are operational module counts and the third
			// is an operational component count.
			return Module.getOperationalCountOfType(ModuleTypeList.find<ModuleTypeAntiMeteorLaser>()) >= 3 &&
				   Module.getOperationalCountOfType(ModuleTypeList.find<ModuleTypeTelescope>()) >= 3 &&
				   ConstructionComponent.getOperationalCountOfType(ComponentTypeList.find<TelescopeConsole>()) >= 3;
		}
	}

	public class AchievementExpressOutpost : GameAchievement
	{
		public override bool check()
		{
			// Game time is measured in units of getTime1Day(), so the limit is 30 of those days.
			// Once the time passes it, reaching 100 colonists no longer qualifies.
			return Character.getCountOfType<Colonist>() >= 100 && Singleton<Colony>.getInstance().getGameTime() < Singleton<EnvironmentManager>.getInstance().getTime1Day() * 30.0f; // In 30 days
		}
	}

	public class AchievementExpressColony : GameAchievement
	{
		public override bool check()
		{
			// Same shape as the outpost check, with the thresholds raised to 250 colonists and 60
			// days.
			return Character.getCountOfType<Colonist>() >= 250 && Singleton<Colony>.getInstance().getGameTime() < Singleton<EnvironmentManager>.getInstance().getTime1Day() * 60.0f; // In 60 days
		}
	}

	public class AchievementHoarder : GameAchievement
	{
		public override bool check()
		{
			// At least one megastructure with 90% storage
			List<Module> storageModules = Module.getCategoryModules(Module.Category.Storage);
			// A null list, like an empty one, falls through to false.
			if (storageModules != null)
			{
				int count = storageModules.Count;
				for (int index = 0; index < count; ++index)
				{
					// Only storage modules whose size index is exactly 4 are inspected.
					if (storageModules[index].getSizeIndex() == 4)
					{
						if (storageModules[index].getResourceStorage() >= 0.9f)
						{
							// The first qualifying module ends the search; one is enough.
							return true;
						}
					}
				}
			}

			return false;
		}
	}

	public class AchievementMegastructures : GameAchievement
	{
		public override bool check()
		{
			// All three module types must be reported as built when queried with 4 as the second
			// argument.
			return Module.isModuleTypeBuilt(ModuleTypeList.find<ModuleTypeSolarPanel>(), 4) &&
				   Module.isModuleTypeBuilt(ModuleTypeList.find<ModuleTypeStorage>(), 4) &&
				   Module.isModuleTypeBuilt(ModuleTypeList.find<ModuleTypeBioDome>(), 4);
		}
	}

	public class AchievementPoliceState : GameAchievement
	{
		public override bool check()
		{
			// Requires 20 guards with criminal chip active
			int constableCount = 0;
			List<Character> constables = Character.getSpecializationCharacters(SpecializationList.find<Guard>());
			// With fewer than 20 guards the count cannot reach 20, so the loop is skipped; a null
			// list is treated the same way.
			if (constables != null && constables.Count >= 20)
			{
				for (int index = 0; index <  constables.Count; ++index)
				{
					if (constables[index].hasStatusFlag(Character.StatusFlags.CriminalChip))
					{
						++constableCount;
					}
				}
			}

			// Guards without the flag do not count, so 25 guards of whom 19 carry the chip fails.
			return constableCount >= 20;
		}
	}

	public class AchievementGeneticEngineer : GameAchievement
	{
		/// <summary>
		/// Each pad type must have an operational instance; one built but not operational makes
		/// this false.
		/// </summary>
		public override bool check()
		{
			// Have both GM pads built and operational
			return ConstructionComponent.findOperational(ComponentTypeList.find<GmTomatoPad>()) != null && ConstructionComponent.findOperational(ComponentTypeList.find<GmOnionPad>()) != null;
		}
	}

	public class AchievementDesertLanding : GameAchievement
	{
		public override bool check()
		{
			// Needs at least one character in the colony and planet index 0. The three other
			// landing classes differ only in the index they compare against (1, 2 and 3).
			return Character.getCount() > 0 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 0;
		}
	}

	public class AchievementFrozenLanding : GameAchievement
	{
		public override bool check()
		{
			return Character.getCount() > 0 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 1;
		}
	}

	public class AchievementMoonLanding : GameAchievement
	{
		public override bool check()
		{
			return Character.getCount() > 0 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 2;
		}
	}

	public class AchievementStormLanding : GameAchievement
	{
		public override bool check()
		{
			return Character.getCount() > 0 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 3;
		}
	}

	public class AchievementDesertBase : GameAchievement
	{
		public override bool check()
		{
			// Same planet test as the landing checks, but requires at least 100 colonists instead
			// of any character.
			return Character.getCountOfType<Colonist>() >= 100 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 0;
		}
	}

	public class AchievementFrozenBase : GameAchievement
	{
		public override bool check()
		{
			return Character.getCountOfType<Colonist>() >= 100 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 1;
		}
	}

	public class AchievementMoonBase : GameAchievement
	{
		public override bool check()
		{
			return Character.getCountOfType<Colonist>() >= 100 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 2;
		}
	}

	public class AchievementStormBase : GameAchievement
	{
		public override bool check()
		{
			return Character.getCountOfType<Colonist>() >= 100 && Singleton<PlanetManager>.getInstance().getCurrentPlanetIndex() == 3;
		}
	}

	public class AchievementOverpopulation : GameAchievement
	{
		public override bool check()
		{
			// Only a colonist count; there is no planet or time condition.
			return Character.getCountOfType<Colonist>() >= 350;
		}
	}

	// Global achievements
	public class AchievementHyperMegalomaniac : GlobalAchievement
	{
		public override bool check()
		{
			// Milestone achievement on all planets
			Profile profile = Singleton<Profile>.getInstance();
			// Looked up once and then reused for every planet.
			Milestone milestone = MilestoneList.find<MilestoneMegalomania>();
			// Returns false at the first planet where the milestone is missing. If PlanetList
			// reports zero planets, the loop never runs and the result is true.
			for (int planetIndex = 0; planetIndex < PlanetList.getCount(); ++planetIndex)
			{
				if (!profile.isMilestoneCompleted(planetIndex, milestone))
				{
					return false;
				}
			}

			return true;
		}
	}

	public class AchievementAbsoluteDomination : GlobalAchievement
	{
		/// <summary>
		/// Only the total is compared, not which milestones are done. With 10 milestones and 4
		/// planets the profile would need a total of at least 40.
		/// </summary>
		public override bool check()
		{
			// All milestones on all planets
			return Singleton<Profile>.getInstance().getTotalMilestoneCount() >= MilestoneList.getCount() * PlanetList.getCount();
		}
	}

	public class AchievementChallenger : GlobalAchievement
	{
		public override bool check()
		{
			// Any challenge
			return Singleton<Profile>.getInstance().getTotalChallengeCount() > 0;
		}
	}

	public class AchievementHyperChallenger : GlobalAchievement
	{
		public override bool check()
		{
			// All challenges
			for (int challengeIndex = 0; challengeIndex < Challenge.ChallengeList.Length; ++challengeIndex)
			{
				// Stops at the first incomplete challenge; an empty challenge list gives true.
				if (!Singleton<Profile>.getInstance().isChallengeCompleted(Challenge.ChallengeList[challengeIndex]))
				{
					return false;
				}
			}

			return true;
		}
	}

	// Challenge achievements
	public class AchievementExpressStarport : ChallengeAchievement
	{
		public override bool check()
		{
			Challenge challenge = Singleton<ChallengeManager>.getInstance().getCurrentChallenge();
			// Applies only while the current challenge has this id; with no challenge or a
			// different one the result is false.
			if (challenge != null && challenge.getId() == "starport_atlantis")
			{
				ChallengeStatus status = Singleton<ChallengeManager>.getInstance().getChallengeStatus();
				// The challenge must be in the Done status and game time must be under 15 of
				// getTime1Day()'s days.
				return status == ChallengeStatus.Done && Singleton<Colony>.getInstance().getGameTime() < Singleton<EnvironmentManager>.getInstance().getTime1Day() * 15.0f; // 15 days
			}

			return false;
		}
	}

	public class AchievementExpressDarkColony : ChallengeAchievement
	{
		public override bool check()
		{
			Challenge challenge = Singleton<ChallengeManager>.getInstance().getCurrentChallenge();
			if (challenge != null && challenge.getId() == "dark_moon")
			{
				ChallengeStatus status = Singleton<ChallengeManager>.getInstance().getChallengeStatus();
				// Same test as the starport check, with a different challenge id and a 70-day
				// limit.
				return status == ChallengeStatus.Done && Singleton<Colony>.getInstance().getGameTime() < Singleton<EnvironmentManager>.getInstance().getTime1Day() * 70.0f; // 70 days
			}

			return false;
		}
	}

	// Final types used by globals
	public class AchievementList : TypeList<Achievement, AchievementList>
	{
		/// <summary>
		/// Each of the 30 concrete achievement classes in this file is added exactly once; a new
		/// achievement class has to be added here to become part of the list.
		/// </summary>
		public AchievementList()
		{
			add(new AchievementPlanetaryApprentice());
			add(new AchievementLinkToTheFuture());
			add(new AchievementSpaceFarmer());
			add(new AchievementCapitalist());
			add(new AchievementCyberMiner());
			add(new AchievementRoboColony());
			add(new AchievementHighSpirits());
			add(new AchievementStargazer());
			add(new AchievementSteelDome());
			add(new AchievementExpressOutpost());
			add(new AchievementExpressColony());
			add(new AchievementHoarder());
			add(new AchievementMegastructures());
			add(new AchievementPoliceState());
			add(new AchievementDesertLanding());
			add(new AchievementFrozenLanding());
			add(new AchievementMoonLanding());
			add(new AchievementStormLanding());
			add(new AchievementDesertBase());
			add(new AchievementFrozenBase());
			add(new AchievementMoonBase());
			add(new AchievementStormBase());
			add(new AchievementGeneticEngineer());
			add(new AchievementOverpopulation());
			add(new AchievementHyperMegalomaniac());
			add(new AchievementAbsoluteDomination());
			add(new AchievementChallenger());
			add(new AchievementHyperChallenger());
			add(new AchievementExpressStarport());
			add(new AchievementExpressDarkColony());
		}
	}
}
