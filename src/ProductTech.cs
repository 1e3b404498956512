/*
 * Product wrapping a tech. Its name, icon, value and category come from the tech, and buying it
 * hands the tech to TechManager.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ProductTech : Product
	{
		public ProductTech(Tech tech)
		{
			mTech = tech;
		}

		public ProductTech()
		{
		}

		public override void instantiate(Vector3 position, int amount)
		{
			// Position and amount are ignored, so the tech is acquired once however many units are
			// bought.
			Singleton<TechManager>.getInstance().acquire(mTech);
		}

		public override Texture2D getIcon()
		{
			return mTech.getIcon();
		}
		
		public override string getName()
		{
			return mTech.getName();
		}
		
		public override int getValue()
		{
			return mTech.getValue();
		}

		public override MerchantCategory getMerchantCategory()
		{
			return mTech.getMerchantCategory();
		}
		
		public override void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, GetType().Name);
			// Stores the tech's class name, which deserialize resolves with TechList.find and
			// which getId also returns.
			Serialization.serializeString(node, "tech", mTech.GetType().Name);
		}
		
		public override void deserialize(XmlNode node)
		{
			mTech = TechList.find(Serialization.deserializeString(node["tech"]));
		}

		public override string getId()
		{
			return mTech.GetType().Name;
		}

		private Tech mTech = null;
	}
	
}
