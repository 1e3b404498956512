/*
 * Searches the shared character list for the closest other colonist in the exterior, returning
 * null when none qualifies; the two searches differ only in which colonists they skip.
 */
namespace Planetbase
{
	public class Colonist : Human
	{
		public static Colonist findNearestStanding(Character character)
		{
			float nearestSqrDistance = float.MaxValue;
			Colonist result = null;
			foreach (Character current in Character.mCharacters)
			{
				Colonist colonist = current as Colonist;
				// Skips the searching character itself, non-colonists, dead or knocked-out
				// colonists, and any colonist not in the exterior.
				if (current != character && colonist != null && !colonist.isDead() && !colonist.isKo() && colonist.getLocation() == Location.Exterior)
				{
					float sqrMagnitude = (character.getPosition() - colonist.getPosition()).sqrMagnitude;
					// Squared distances rank the same as real distances without a square root, and
					// the strict comparison keeps the earlier colonist on ties.
					if (sqrMagnitude < nearestSqrDistance)
					{
						result = colonist;
						nearestSqrDistance = sqrMagnitude;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Unlike findNearestStanding, this also picks knocked-out colonists, but skips any with
		/// Specialization.FlagSecurity set.
		/// </summary>
		public static Colonist findNearestVictim(Character character)
		{
			float nearestSqrDistance = float.MaxValue;
			Colonist result = null;
			foreach (Character current in Character.mCharacters)
			{
				Colonist colonist = current as Colonist;
				if (colonist != null && colonist.getLocation() == Location.Exterior && current != character && !colonist.hasFlag(Specialization.FlagSecurity) && !colonist.isDead())
				{
					float sqrMagnitude = (character.getPosition() - colonist.getPosition()).sqrMagnitude;
					if (sqrMagnitude < nearestSqrDistance)
					{
						result = colonist;
						nearestSqrDistance = sqrMagnitude;
					}
				}
			}
			return result;
		}
	}
}
