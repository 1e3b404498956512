/*
 * Represents one challenge objective, made of a type, a text parameter and an integer target. For
 * building and resource objectives, the constructor resolves the parameter to a module, component
 * or resource type. It throws ChallengeException with the allowed names if that lookup fails.
 * isDone and isFailed then query live game state through the check methods, mostly comparing a
 * count or an indicator with mValue. Only TimeLimit and KeepCharacterAlive can report failure. For
 * time objectives, mValue is a number of game days.
 */
using UnityEngine;

namespace Planetbase
{
	public class ChallengeObjective
	{
		private const string kModuleTypePrefix = "ModuleType";
		
		/// <summary>
		/// The resolved ModuleType, ComponentType or ResourceType. It stays null for other
		/// objective types, and the check methods cast it without testing.
		/// </summary>
		private object mObject;
		
		private ChallengeObjectiveType mType = ChallengeObjectiveType.BuildStructures;
		
		private string mParam;
		
		private int mValue;
		
		public ChallengeObjective(ChallengeObjectiveType type, string param, int value)
		{
			mType = type;
			mParam = param;
			mValue = value;
			
			// Types not listed here, such as SurviveTime, need no lookup.
			switch(mType)
			{
			case ChallengeObjectiveType.BuildStructures:
				loadModuleType();
				break;
			case ChallengeObjectiveType.BuildComponents:
				loadComponentType();
				break;
			case ChallengeObjectiveType.AccumulateResources:
				loadResource();
				break;
			case ChallengeObjectiveType.ReachPopulation:
			case ChallengeObjectiveType.ReachBots:
			case ChallengeObjectiveType.ReachPrestige:
			case ChallengeObjectiveType.ReachWelfare:
			case ChallengeObjectiveType.TimeLimit:
			case ChallengeObjectiveType.KeepCharacterAlive:
				break;
			}
		}
		
		public bool isDone()
		{
			switch(mType)
			{
			case ChallengeObjectiveType.AccumulateResources:
				return checkResources();
			case ChallengeObjectiveType.ReachPopulation:
				return checkPopulation();
			case ChallengeObjectiveType.ReachBots:
				return checkBots();
			case ChallengeObjectiveType.ReachPrestige:
				return checkPrestige();
			case ChallengeObjectiveType.ReachWelfare:
				return checkWelfare();
			case ChallengeObjectiveType.TimeLimit:
				return checkTimeLimit();
			case ChallengeObjectiveType.KeepCharacterAlive:
				return checkAliveCharacter();
			// SurviveTime is done only once game time has passed the limit of mValue days.
			case ChallengeObjectiveType.SurviveTime:
				return !checkTimeLimit();
			case ChallengeObjectiveType.BuildStructures:
				return checkStructures();
			case ChallengeObjectiveType.BuildComponents:
				return checkComponents();
			default:
				return false;
			}
		}
		
		public bool isFailed()
		{
			switch(mType)
			{
			// For TimeLimit, isDone and isFailed are exact opposites: done while the game time is
			// within the limit, failed once it passes it.
			case ChallengeObjectiveType.TimeLimit:
				return !checkTimeLimit();
			case ChallengeObjectiveType.KeepCharacterAlive:
				return !checkAliveCharacter();
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Only the two time-based objectives need a timer shown.
		/// </summary>
		public bool requiresTimer()
		{
			return mType == ChallengeObjectiveType.TimeLimit || mType == ChallengeObjectiveType.SurviveTime;
		}
		
		private bool checkResources()
		{
			return Resource.getTotalAmounts().getAmount((ResourceType)mObject) >= mValue;
		}
		
		private bool checkPopulation()
		{
			return Character.getCountOfType<Colonist>() >= mValue;
		}
		
		private bool checkBots()
		{
			return Character.getCountOfType<Bot>() >= mValue;
		}
		
		private bool checkTimeLimit()
		{
			// The limit is mValue days of game time, and the boundary is inclusive. Example:
			// mValue 10 allows game time up to ten times getTime1Day().
			return Singleton<Colony>.getInstance().getGameTime() <= Singleton<EnvironmentManager>.getInstance().getTime1Day()*mValue;
		}
		
		private bool checkStructures()
		{
			return Module.getBuiltCountOfType((ModuleType)mObject) >= mValue;
		}
		
		private bool checkComponents()
		{
			return ConstructionComponent.getBuiltCountOfType((ComponentType)mObject) >= mValue;
		}

		private bool checkPrestige()
		{
			return Singleton<Colony>.getInstance().getPrestigeIndicator().getValue() >= mValue;
		}
		
		private bool checkWelfare()
		{
			return Singleton<Colony>.getInstance().getWelfareIndicator().getValue() >= mValue;
		}

		private bool checkAliveCharacter()
		{
			// mParam is used as the character's name. The objective holds only while
			// Character.find still returns that character.
			return Character.find(mParam) != null;
		}

		private void loadModuleType()
		{
			// Module names are looked up with the prefix, so a parameter "X" is searched as
			// "ModuleTypeX". The error text strips the prefix so the allowed names match what a
			// challenge author writes.
			mObject = TypeList<ModuleType, ModuleTypeList>.find(kModuleTypePrefix + mParam);
			
			if(mObject == null)
			{
				throw new ChallengeException(mType.ToString(), mParam, TypeList<ModuleType, ModuleTypeList>.getAllowedValuesString().Replace(kModuleTypePrefix, string.Empty));
			}
		}

		private void loadComponentType()
		{
			mObject = TypeList<ComponentType, ComponentTypeList>.find(mParam);
			
			if(mObject == null)
			{
				throw new ChallengeException(mType.ToString(), mParam, TypeList<ComponentType, ComponentTypeList>.getAllowedValuesString());
			}
		}

		private void loadResource()
		{
			mObject = TypeList<ResourceType, ResourceTypeList>.find(mParam);
			
			if(mObject == null)
			{
				throw new ChallengeException(mType.ToString(), mParam, TypeList<ResourceType, ResourceTypeList>.getAllowedValuesString());
			}
		}
	}
}
