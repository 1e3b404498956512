using System.Xml;

namespace Planetbase
{
	/// <summary>
	/// Hands out the ids of constructions, components and characters. Ids start at 1 and are never
	/// reused within a game; the next id is saved so loaded objects keep theirs without clashes.
	/// </summary>
	public class IdGenerator : Singleton<IdGenerator>
	{
		private int mNextId = 1;

		public IdGenerator()
		{
		}

		public int generate()
		{
			return mNextId++;
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			Serialization.serializeInt(node, "next-id", mNextId);
		}

		public void deserialize(XmlNode node)
		{
			mNextId = Serialization.deserializeInt(node["next-id"]);
		}
	}
}
