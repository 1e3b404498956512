/*
 * Product wrapping a resource type. Buying it either adds an inmaterial amount straight to the
 * stock or drops that many physical units around a point, giving food a random subtype. Selling
 * uses markForTrading and, for inmaterial types, deinstantiateInmaterial. Cargo space, id and XML
 * saving all follow the resource type.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ProductResource : Product
	{
		public ProductResource(ResourceType resourceType)
		{
			mResourceType = resourceType;
		}

		public ProductResource()
		{
		}

		public override void instantiate(Vector3 position, int amount)
		{
			// Inmaterial resources have no physical units, so the whole amount is added in one
			// call.
			if(mResourceType.isInmaterial())
			{
				Resource.addInmaterialResource(new ResourceAmount(mResourceType, amount));
			}
			else
			{
				for(int unitIndex = 0; unitIndex < amount; ++unitIndex)
				{
					// Each unit is placed at position plus a rounded random flat offset from
					// MathUtil scaled by 1.2, then dropped in the idle state.
					Resource unit = Resource.create(mResourceType, getSubtype(mResourceType), position + MathUtil.Rounded(MathUtil.randFlatVector(2f)) * 1.2f, Location.Exterior);
					unit.drop(Resource.State.Idle);
				}
			}
		}
		
		public ResourceSubtype getSubtype(ResourceType resourceType)
		{
			if(resourceType == ResourceTypeList.VegetablesInstance)
			{
				// Random.Range with ints excludes its upper bound, so this picks 0 to 9; cases 0
				// to 8 and the default for 9 give each of the ten vegetables a one-in-ten chance.
				switch(Random.Range(0, 10))
				{
				case 0:
					return ResourceSubtype.Wheat;
				case 1:
					return ResourceSubtype.Maize;
				case 2:
					return ResourceSubtype.Rice;
				case 3:
					return ResourceSubtype.Peas;
				case 4:
					return ResourceSubtype.Potatoes;
				case 5:
					return ResourceSubtype.Lettuce;
				case 6:
					return ResourceSubtype.Tomatoes;
				case 7:
					return ResourceSubtype.Onions;
				case 8:
					return ResourceSubtype.Radishes;
				default:
					return ResourceSubtype.Mushrooms;
				}
			}
			else if(resourceType == ResourceTypeList.VitromeatInstance)
			{
				// This picks 0 to 2, so chicken, beef and pork each have a one-in-three chance,
				// and meals below work the same way.
				switch(Random.Range(0, 3))
				{
				case 0:
					return ResourceSubtype.Chicken;
				case 1:
					return ResourceSubtype.Beef;
				default:
					return ResourceSubtype.Pork;
				}
			}
			else if(resourceType == ResourceTypeList.MealInstance)
			{
				switch(Random.Range(0, 3))
				{
				case 0:
					return ResourceSubtype.Burger;
				case 1:
					return ResourceSubtype.Salad;
				default:
					return ResourceSubtype.Pasta;
				}
			}

			// Any type other than vegetables, vitromeat and meal has no subtype.
			return ResourceSubtype.None;
		}
		
		public override bool deinstantiateInmaterial(int amount)
		{
			// Material types return false and remove nothing here.
			bool deinstantiated = false;
			if(mResourceType.isInmaterial())
			{
				Resource.removeInmaterialResource(new ResourceAmount(mResourceType, amount));
				deinstantiated = true;
			}

			return deinstantiated;
		}
		
		public override Texture2D getIcon()
		{
			return mResourceType.getIcon();
		}
		
		public override string getName()
		{
			return mResourceType.getName();
		}

		public override int getValue()
		{
			return mResourceType.getValue();
		}

		public override MerchantCategory getMerchantCategory()
		{
			return mResourceType.getMerchantCategory();
		}
		
		public override void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, GetType().Name);
			Serialization.serializeString(node, "resource-type", mResourceType.GetType().Name);
		}
		
		public override void deserialize(XmlNode node)
		{
			mResourceType = ResourceTypeList.find(Serialization.deserializeString(node["resource-type"]));
		}

		public override bool markForTrading(MerchantShip trader)
		{
			// Marking is delegated to Resource for this resource type and trader, and its result
			// is passed back.
			return Resource.markForTrading(mResourceType, trader);
		}

		public override void unmarkForTrading(int traderId)
		{
			Resource.unmarkForTrading(traderId, mResourceType);
		}

		public ResourceType getResourceType()
		{
			return mResourceType;
		}

		public override string getId()
		{
			return mResourceType.GetType().Name;
		}

		public override int getCargoSpace()
		{
			// Inmaterial resources take no cargo space, while each material unit takes one.
			return mResourceType.isInmaterial() ? 0 : 1;
		}
		
		private ResourceType mResourceType = null;
	}
}
