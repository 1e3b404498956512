/*
 * Builds each resource type once, publishes most of them through static fields, and registers all
 * fourteen in a fixed order that sets each type's index for sorting.
 */
namespace Planetbase
{
	public class ResourceTypeList : TypeList<ResourceType, ResourceTypeList>
	{
		/// <summary>
		/// Each construction of the list overwrites these shared fields. AlcoholicDrink,
		/// MedicinalPlants and Semiconductors have no such field.
		/// </summary>
		public static Vegetables VegetablesInstance;
		public static Vitromeat VitromeatInstance;
		public static Meal MealInstance;
		public static Coins CoinsInstance;

		public static Ore OreInstance;
		public static Metal MetalInstance;
		public static Starch StarchInstance;
		public static Bioplastic BioplasticInstance;
				
		public static Spares SparesInstance;
		public static MedicalSupplies MedicalSuppliesInstance;
		public static Gun GunInstance;
		
		public ResourceTypeList()
		{
			StarchInstance = new Starch();
			OreInstance = new Ore();
			MetalInstance = new Metal();
			BioplasticInstance = new Bioplastic();
			MealInstance = new Meal();
			VegetablesInstance = new Vegetables();
			VitromeatInstance = new Vitromeat();
			CoinsInstance = new Coins();
			SparesInstance = new Spares();
			MedicalSuppliesInstance = new MedicalSupplies();
			GunInstance = new Gun();
			
			// NOTE: The order is important!
			addResource(VegetablesInstance);
			addResource(VitromeatInstance);
			addResource(MealInstance);
			addResource(new AlcoholicDrink());
			
			addResource(OreInstance);
			addResource(MetalInstance);
			addResource(StarchInstance);
			addResource(BioplasticInstance);
			
			addResource(new MedicinalPlants());
			addResource(MedicalSuppliesInstance);
			
			addResource(SparesInstance);

			addResource(new Semiconductors());
			addResource(GunInstance);
			
			addResource(CoinsInstance);
		}

		protected void addResource(ResourceType resourceType)
		{
			// The index is the list's count before this type is added, so the call order gives
			// Vegetables 0, Vitromeat 1, Meal 2, AlcoholicDrink 3, Ore 4, and so on up to Coins
			// 13. Reordering the calls shifts every later index and the sort order with it.
			resourceType.setTypeIndex(mTypeList.Count);
			add(resourceType);
		}
	}
}
