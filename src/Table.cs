/*
 * Defines a four-seat dining table costing two bioplastic that consumes meals, with fork and knife
 * props in the seated eating animation and a 1.25 radius.
 */
namespace Planetbase
{
	public class Table : ComponentType
	{
		public Table()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 2);

			mConsumedResource = TypeList<ResourceType, ResourceTypeList>.find<Meal>();

			mIcon = loadIcon();
			mMaxUsers = 4;
			addUsageAnimation(CharacterAnimationType.EatSeated, CharacterProp.Fork, CharacterProp.Knife);
			mRadius = 1.25f;
			mFlags |= ComponentType.FlagRequiresUncoveredHead;

			initStrings();
		}
	}
}
