/*
 * Defines a corridor-facing machine that turns vegetables into alcoholic drinks with a production
 * period of 60 and three embedded resources, costing one bioplastic, with -500 power and -250
 * water generation.
 */
namespace Planetbase
{
	public class DrinksMachine : ComponentType
	{
		public DrinksMachine()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			mResourceConsumption = new System.Collections.Generic.List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Vegetables>());
			this.addResourceProduction<AlcoholicDrink>(ResourceSubtype.None);

			mEmbeddedResourceCount = 3;
			mResourceProductionPeriod = 60.0f;
			mPowerGeneration = -500;
			mWaterGeneration = -250;
			mIcon = loadIcon();
			mRadius = 0.9f;
			mFlags |= ComponentType.FlagFaceCorridor;

			initStrings();
		}
	}
}
