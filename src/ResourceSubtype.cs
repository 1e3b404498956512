/*
 * Resource subtypes: crops, prepared meals and meats, plus None and the AnyVegetable and AnyMeat
 * catch-alls.
 */
namespace Planetbase
{
	public enum ResourceSubtype
	{
		None = 0,
		Wheat = 1,
		Maize = 2,
		Rice = 3,
		Peas = 4,
		Potatoes = 5,
		Lettuce = 6,
		Tomatoes = 7,
		Onions = 8,
		Radishes = 9,
		Mushrooms = 10,
		Basic = 11,
		Salad = 12,
		Pasta = 13,
		Burger = 14,
		Chicken = 15,
		Pork = 16,
		Beef = 17,
		AnyVegetable = 18,
		AnyMeat = 19
	}
}
