/*
 * Entry of ResourceAmounts, which changes a type's count in place through setAmount rather than
 * adding a second entry for that type.
 */
namespace Planetbase
{
	/// <summary>
	/// A resource type paired with a count.
	/// </summary>
	public class ResourceAmount
	{
		private ResourceType mResourceType;
		private int mAmount;

		public ResourceAmount(ResourceType resourceType, int amount)
		{
			mResourceType = resourceType;
			mAmount = amount;
		}

		public ResourceType getResourceType()
		{
			return mResourceType;
		}

		public int getAmount()
		{
			return mAmount;
		}

		/// <summary>
		/// Accepts any value, negatives included; ResourceAmounts.remove drops the entry once it
		/// reaches zero or below.
		/// </summary>
		public void setAmount(int amount)
		{
			mAmount = amount;
		}
	}
}
