/*
 * Defines a drinking spot for up to three seated users that consumes alcoholic drinks, costs one
 * bioplastic and requires an uncovered head.
 */
namespace Planetbase
{
	public class BarTable : ComponentType
	{
		public BarTable()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);

			mIcon = loadIcon();

			mMaxUsers = 3;
			addUsageAnimation(CharacterAnimationType.DrinkSeated);

			mConsumedResource = TypeList<ResourceType, ResourceTypeList>.find<AlcoholicDrink>();

			mRadius = 1.0f;
			mFlags |= ComponentType.FlagRequiresUncoveredHead;

			initStrings();
		}
	}
}
