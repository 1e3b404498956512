/*
 * Describes one cooking recipe as one to three ingredient subtypes and the meal subtype they make,
 * and builds localized text of the form "ingredient + ingredient = meal". The ingredient count is
 * fixed by which constructor is used.
 */
namespace Planetbase
{
	public class Recipe
	{
		private ResourceSubtype[] mIngredients;
		private ResourceSubtype mMeal;

		public Recipe(ResourceSubtype ingredient1, ResourceSubtype meal)
		{
			mIngredients = new ResourceSubtype[1];
			mIngredients[0] = ingredient1;
			mMeal = meal;
		}

		public Recipe(ResourceSubtype ingredient1, ResourceSubtype ingredient2, ResourceSubtype meal)
		{
			mIngredients = new ResourceSubtype[2];
			mIngredients[0] = ingredient1;
			mIngredients[1] = ingredient2;
			mMeal = meal;
		}

		public Recipe(ResourceSubtype ingredient1, ResourceSubtype ingredient2, ResourceSubtype ingredient3, ResourceSubtype meal)
		{
			mIngredients = new ResourceSubtype[3];
			mIngredients[0] = ingredient1;
			mIngredients[1] = ingredient2;
			mIngredients[2] = ingredient3;
			mMeal = meal;
		}

		public ResourceSubtype getMeal()
		{
			return mMeal;
		}

		/// <summary>
		/// Returns the stored array itself, so changing it changes the recipe.
		/// </summary>
		public ResourceSubtype[] getIngredients()
		{
			return mIngredients;
		}

		/// <summary>
		/// Each subtype name is passed through Util.camelCaseToLowercase and prefixed with
		/// resource_subtype_ to form its string key; three AnyVegetable ingredients show as one
		/// phrase instead.
		/// </summary>
		public string getDescription()
		{
			string r_description = string.Empty;

			// Special case for any 3 vegetables to make.
			if (mIngredients.Length == 3
				&& mIngredients[0] == ResourceSubtype.AnyVegetable
				&& mIngredients[1] == ResourceSubtype.AnyVegetable
				&& mIngredients[2] == ResourceSubtype.AnyVegetable)
			{
				r_description += StringList.get("any_3_different_vegetables");
			}
			else
			{
				r_description += StringList.get("resource_subtype_" + Util.camelCaseToLowercase(mIngredients[0].ToString()));
				for (int i = 1; i < mIngredients.Length; ++i)
				{
					r_description += " + " + StringList.get("resource_subtype_" + Util.camelCaseToLowercase(mIngredients[i].ToString()));
				}
			}

			r_description += " = ";
			r_description += StringList.get("resource_subtype_" + Util.camelCaseToLowercase(mMeal.ToString()));

			return r_description;
		}
	}
}
