/*
 * Defines a corridor-facing meal maker that consumes vegetables and vitromeat to produce meals
 * with a 20 period, six embedded resources and a hold count of three, and lists recipes for its
 * tooltip.
 */
using UnityEngine;

namespace Planetbase
{
	public class MealMaker : ComponentType
	{
		public MealMaker()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			addResourceConsumption<Vegetables>();
			addResourceConsumption<Vitromeat>();
			this.addResourceProduction<Meal>(ResourceSubtype.None);

			// Cluster recipes by meal, so that the tooltip list looks nicer.
			addRecipe(ResourceSubtype.AnyVegetable, ResourceSubtype.AnyVegetable, ResourceSubtype.AnyVegetable, ResourceSubtype.Salad);
			addRecipe(ResourceSubtype.Wheat, ResourceSubtype.Mushrooms, ResourceSubtype.Pasta);
			addRecipe(ResourceSubtype.Wheat, ResourceSubtype.Tomatoes, ResourceSubtype.Pasta);
			addRecipe(ResourceSubtype.Rice, ResourceSubtype.Mushrooms, ResourceSubtype.Tomatoes, ResourceSubtype.Pasta);
			addRecipe(ResourceSubtype.Rice, ResourceSubtype.AnyMeat, ResourceSubtype.Pasta);
			addRecipe(ResourceSubtype.Wheat, ResourceSubtype.AnyMeat, ResourceSubtype.Burger);
			addRecipe(ResourceSubtype.Maize, ResourceSubtype.AnyMeat, ResourceSubtype.Burger);
			// Added last with the Basic meal, so getRecipeDescription gives it only a separating
			// newline and no description line.
			addRecipe(ResourceSubtype.None, ResourceSubtype.Basic);

			mEmbeddedResourceCount = 6;
			mResourceProductionPeriod = 20.0f;
			mPowerGeneration = -500;
			mIcon = loadIcon();
			mRadius = 0.9f;
			mHoldResourceCount = 3;

			mFlags |= ComponentType.FlagAlternativeConsumption | ComponentType.FlagFaceCorridor;

			initStrings();
		}
	}
}
