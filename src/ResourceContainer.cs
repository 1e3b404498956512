using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	/// <summary>
	/// Resources held inside a selectable (a component's inputs and products), up to a capacity.
	/// Contained resources are saved here, not in Resource.serializeAll.
	/// </summary>
	public class ResourceContainer
	{
		private int mCapacity;
		private Selectable mParent;
		private List<Resource> mResources = new List<Resource>();

		/// <summary>
		/// For deserialization, which reads the capacity.
		/// </summary>
		public ResourceContainer(Selectable parent)
		{
			mParent = parent;
		}

		public ResourceContainer(int capacity, Selectable parent)
		{
			mCapacity = capacity;
			mParent = parent;
		}

		public void add(Resource resource)
		{
			mResources.Add(resource);
			resource.setContainer(this);
		}

		public void remove(Resource resource)
		{
			mResources.Remove(resource);
			resource.setContainer(null);
		}

		public Resource remove(ResourceType resourceType)
		{
			Resource resource = findResource(resourceType);
			if (resource != null)
			{
				remove(resource);
			}

			return resource;
		}

		/// <summary>
		/// Takes a resource of the given type out, to be carried away.
		/// </summary>
		public Resource extract(ResourceType resourceType)
		{
			return remove(resourceType);
		}

		/// <summary>
		/// Removes the resource that contains(subtype, usedSubtypes) would match, recording its
		/// subtype in usedSubtypes.
		/// </summary>
		public Resource remove(ResourceSubtype subtype, List<ResourceSubtype> usedSubtypes)
		{
			Resource resource = findResource(subtype, usedSubtypes);
			if (resource != null)
			{
				remove(resource);
			}

			return resource;
		}

		public Resource findResource(ResourceType resourceType)
		{
			foreach (Resource resource in mResources)
			{
				if (resource.getResourceType() == resourceType)
				{
					return resource;
				}
			}

			return null;
		}

		public bool contains(ResourceType resourceType)
		{
			return findResource(resourceType) != null;
		}

		/// <summary>
		/// Whether a resource matches a recipe ingredient: AnyVegetable and AnyMeat match any
		/// vegetable or meat, None matches anything. Resources whose subtype is already in
		/// usedSubtypes are passed over, so the ingredients of one recipe are different resources
		/// of different subtypes; the matched subtype is added to usedSubtypes.
		/// </summary>
		public bool contains(ResourceSubtype subtype, List<ResourceSubtype> usedSubtypes)
		{
			return findResource(subtype, usedSubtypes) != null;
		}

		public int getCountOf(ResourceType resourceType)
		{
			int count = 0;
			foreach (Resource resource in mResources)
			{
				if (resource.getResourceType() == resourceType)
				{
					++count;
				}
			}

			return count;
		}

		public int getResourceCount()
		{
			return mResources.Count;
		}

		public List<Resource> getResources()
		{
			return mResources;
		}

		public int getCapacity()
		{
			return mCapacity;
		}

		public int getSpaceLeft()
		{
			return mCapacity - mResources.Count;
		}

		public bool isSpaceAvailable()
		{
			return mResources.Count < mCapacity;
		}

		/// <summary>
		/// Fraction of the capacity in use, 0 to 1.
		/// </summary>
		public float getStoragetRatio()
		{
			return (float)mResources.Count / mCapacity;
		}

		public Selectable getParent()
		{
			return mParent;
		}

		public void destroyResources()
		{
			foreach (Resource resource in mResources.ToArray())
			{
				resource.destroy();
			}

			mResources.Clear();
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			Serialization.serializeInt(node, "capacity", mCapacity);
			foreach (Resource resource in mResources)
			{
				resource.serialize(node, "resource");
			}
		}

		public void deserialize(XmlNode node)
		{
			mCapacity = Serialization.deserializeInt(node["capacity"]);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "resource")
				{
					add(Resource.create(child));
				}
			}
		}

		private Resource findResource(ResourceSubtype subtype, List<ResourceSubtype> usedSubtypes)
		{
			foreach (Resource resource in mResources)
			{
				ResourceSubtype resourceSubtype = resource.getSubtype();
				if (!usedSubtypes.Contains(resourceSubtype) && matches(subtype, resourceSubtype))
				{
					usedSubtypes.Add(resourceSubtype);
					return resource;
				}
			}

			return null;
		}

		private static bool matches(ResourceSubtype ingredient, ResourceSubtype subtype)
		{
			switch (ingredient)
			{
			case ResourceSubtype.None:
				return true;
			case ResourceSubtype.AnyVegetable:
				return subtype >= ResourceSubtype.Wheat && subtype <= ResourceSubtype.Mushrooms;
			case ResourceSubtype.AnyMeat:
				return subtype >= ResourceSubtype.Chicken && subtype <= ResourceSubtype.Beef;
			default:
				return subtype == ingredient;
			}
		}
	}
}
