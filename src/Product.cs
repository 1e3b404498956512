/*
 * Abstract base for traded products, implemented here by resources, bots and techs. Each subclass
 * supplies an icon, name, value, category, spawning on purchase and XML saving.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public abstract class Product
	{
		public abstract Texture2D getIcon();
		public abstract string getName();
		public abstract int getValue();
		public abstract MerchantCategory getMerchantCategory();
		public abstract void serialize(XmlNode parent, string name);
		public abstract void deserialize(XmlNode node);
		public abstract void instantiate(Vector3 position, int amount);
		public abstract string getId();
		
		protected Product()
		{
		}

		/// <summary>
		/// The default accepts marking without doing anything, and only ProductResource overrides
		/// it.
		/// </summary>
		public virtual bool markForTrading(MerchantShip trader)
		{
			return true;
		}
		
		public virtual void unmarkForTrading(int traderId)
		{
		}

		/// <summary>
		/// Returning false means nothing was removed, and only ProductResource overrides this.
		/// </summary>
		public virtual bool deinstantiateInmaterial(int amount)
		{
			return false;
		}
		
		public static Product create(string typeName)
		{
			Product product;
			// Matches the type name that subclasses write with GetType().Name and returns a new
			// empty product of that class. Any other name logs an error and returns null.
			if(typeName == typeof(ProductResource).Name)
			{
				product = new ProductResource();
			}
			else if(typeName == typeof(ProductBot).Name)
			{
				product = new ProductBot();
			}
			else if(typeName == typeof(ProductTech).Name)
			{
				product = new ProductTech();
			}
			else
			{
				Debug.LogError("Unknown product: " + typeName);
				return null;
			}

			return product;
		}

		public virtual int getCargoSpace()
		{
			// Default doesn't take any cargo space
			return 0;
		}
	}
}
