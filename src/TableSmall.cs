/*
 * Defines a two-seat dining table costing one bioplastic that consumes meals; besides requiring an
 * uncovered head it sets the quadrant auto-rotation flag, which Table does not.
 */
namespace Planetbase
{
	public class TableSmall : ComponentType
	{
		public TableSmall()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);

			mConsumedResource = TypeList<ResourceType, ResourceTypeList>.find<Meal>();

			mIcon = loadIcon();

			mMaxUsers = 2;
			addUsageAnimation(CharacterAnimationType.EatSeated, CharacterProp.Fork, CharacterProp.Knife);

			mFlags |= ComponentType.FlagQuadrantAutoRotation | ComponentType.FlagRequiresUncoveredHead;
			mRadius = 1.0f;

			initStrings();
		}
	}
}
