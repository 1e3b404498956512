/*
 * Product wrapping a bot specialisation. Its name, icon and value come from that specialisation,
 * it always sells as electronics, and buying it spawns characters.
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ProductBot : Product
	{
		public ProductBot(Specialization specialization)
		{
			mBotSpecialization = specialization;
		}
		
		public ProductBot()
		{
		}
		
		public override void instantiate(Vector3 position, int amount)
		{
			// Creates one character per unit, all at the same exterior position, and an amount of
			// zero or less creates none.
			for(int index = 0; index < amount; ++index)
			{
				Character.create(mBotSpecialization, position, Location.Exterior);
			}
		}
		
		public override Texture2D getIcon()
		{
			return mBotSpecialization.getIcon();
		}
		
		public override string getName()
		{
			return mBotSpecialization.getName(Human.Gender.Unknown);
		}

		public override int getValue()
		{
			return mBotSpecialization.getValue();
		}

		public override MerchantCategory getMerchantCategory()
		{
			return MerchantCategory.Electronics;
		}
		
		public override void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, GetType().Name);
			// Stores the specialisation's class name, which deserialize resolves through
			// SpecializationList.find and which getId also returns.
			Serialization.serializeString(node, "bot-type", mBotSpecialization.GetType().Name);
		}
		
		public override void deserialize(XmlNode node)
		{
			mBotSpecialization = SpecializationList.find(Serialization.deserializeString(node["bot-type"]));
		}

		public override string getId()
		{
			return mBotSpecialization.GetType().Name;
		}

		public override int getCargoSpace()
		{
			// A bot product reports one unit of cargo space, unlike inmaterial resources, which
			// report none.
			return 1;
		}
		
		private Specialization mBotSpecialization = null;
	}
}
