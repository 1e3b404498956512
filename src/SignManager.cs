/*
 * Loads one texture per sign type from Textures/WarningSigns when constructed, and returns it by
 * type; Sign uses it when no texture is given.
 */
using UnityEngine;

namespace Planetbase
{
	
	public class SignManager : Singleton<SignManager>
	{
		private Texture2D[] mSignTypes;
		
		public SignManager()
		{
			// Slots are indexed by (int)SignType; any type not added stays null.
			mSignTypes = new Texture2D[14];
			add(SignType.Power, "warning_power");
			add(SignType.Oxygen, "warning_oxygen");
			add(SignType.Food, "warning_food");
			add(SignType.Water, "warning_water");
			add(SignType.Sleep, "warning_sleep");
			add(SignType.Condition, "warning_condition");
			add(SignType.Morale, "warning_morale");
			add(SignType.Health, "warning_health");
			add(SignType.Disabled, "warning_disabled");
			add(SignType.Locked, "warning_locked");
			add(SignType.Unoperated, "warning_unoperated");
			add(SignType.HighPriority, "warning_high_priority");
		}

		private void add(SignType signType, string texturePath)
		{
			Texture2D texture = ResourceList.loadTexture("Textures/WarningSigns/" + texturePath);
			if (texture == null)
			{
				Debug.LogWarning("Could not load indicator texture: " + texturePath);
			}
			// A failed load is still stored, as null, after the warning.
			mSignTypes[(int)signType] = texture;
		}

		public Texture2D getTexture(SignType type)
		{
			return mSignTypes[(int)type];
		}
	}
	
}
