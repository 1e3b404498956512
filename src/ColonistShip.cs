using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Brings new colonists, their specializations drawn by the landing permission percentages.
	/// A ship flagged with intruders brings intruders instead.
	/// </summary>
	public class ColonistShip : LandingShip
	{
		/// <summary>
		/// The id picks the model, so a loaded ship keeps it.
		/// </summary>
		protected override GameObject getPrefab()
		{
			GameObject[] prefabs = (mSize == Size.Regular) ? ResourceList.getInstance().Ships.ColonistSmall : ResourceList.getInstance().Ships.ColonistLarge;
			return prefabs[mId % prefabs.Length];
		}

		/// <summary>
		/// 2 to 4 colonists step out of a regular ship, 5 to 8 out of a large one.
		/// </summary>
		public override void onLanded()
		{
			base.onLanded();
			if (mIntruders)
			{
				spawnIntruders();
				return;
			}

			int count = (mSize == Size.Regular) ? Random.Range(2, 5) : Random.Range(5, 9);
			for (int i = 0; i < count; ++i)
			{
				Character.create(pickSpecialization(), getSpawnPosition(i), Location.Exterior);
			}
		}

		/// <summary>
		/// Weighted by the percentages set in the landing permissions; when all are zero every
		/// colonist specialization is equally likely.
		/// </summary>
		private static Specialization pickSpecialization()
		{
			LandingPermissions permissions = Singleton<LandingShipManager>.getInstance().getLandingPermissions();
			List<Specialization> specializations = SpecializationList.getColonistSpecializations();
			int total = 0;
			foreach (Specialization specialization in specializations)
			{
				total += permissions.getSpecializationPercentage(specialization).get();
			}

			int roll = Random.Range(0, total);
			foreach (Specialization specialization in specializations)
			{
				roll -= permissions.getSpecializationPercentage(specialization).get();
				if (roll < 0)
				{
					return specialization;
				}
			}
			return specializations[Random.Range(0, specializations.Count)];
		}

		/// <summary>
		/// 2 intruders on a regular ship, 4 on a large one, plus the planet's and the prestige's
		/// extra intruders.
		/// </summary>
		private void spawnIntruders()
		{
			int count = ((mSize == Size.Regular) ? 2 : 4) + LandingShipManager.getExtraIntruders();
			for (int i = 0; i < count; ++i)
			{
				Character.create(SpecializationList.IntruderInstance, getSpawnPosition(i), Location.Exterior);
			}
			Singleton<MessageLog>.getInstance().addMessage(new Message(StringList.get("message_intruders"), ResourceList.StaticIcons.Intruder, this, Message.FlagWarning));
		}
	}
}
