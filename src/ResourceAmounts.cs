using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	/// <summary>
	/// Amounts of resource types in the order they were first added. Adding a type that is
	/// already present merges into its entry. An optional name is shown as the list's title.
	/// </summary>
	public class ResourceAmounts : IEnumerable<ResourceAmount>
	{
		private string mName;
		private List<ResourceAmount> mAmounts = new List<ResourceAmount>();

		public ResourceAmounts()
		{
		}

		public ResourceAmounts(string name)
		{
			mName = name;
		}

		/// <summary>
		/// Takes the resource products only; bots and techs are left out.
		/// </summary>
		public ResourceAmounts(ProductAmounts productAmounts)
		{
			foreach (ProductAmount productAmount in productAmounts)
			{
				ProductResource productResource = productAmount.getProduct() as ProductResource;
				if (productResource != null)
				{
					add(productResource.getResourceType(), productAmount.getAmount());
				}
			}
		}

		public IEnumerator<ResourceAmount> GetEnumerator()
		{
			return mAmounts.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mAmounts.GetEnumerator();
		}

		public ResourceAmounts clone()
		{
			ResourceAmounts amounts = new ResourceAmounts(mName);
			amounts.add(this);
			return amounts;
		}

		public void add(ResourceType resourceType, int amount)
		{
			ResourceAmount resourceAmount = find(resourceType);
			if (resourceAmount != null)
			{
				resourceAmount.setAmount(resourceAmount.getAmount() + amount);
			}
			else
			{
				mAmounts.Add(new ResourceAmount(resourceType, amount));
			}
		}

		public void add(ResourceAmount resourceAmount)
		{
			add(resourceAmount.getResourceType(), resourceAmount.getAmount());
		}

		public void add(ResourceAmounts resourceAmounts)
		{
			foreach (ResourceAmount resourceAmount in resourceAmounts.mAmounts)
			{
				add(resourceAmount.getResourceType(), resourceAmount.getAmount());
			}
		}

		/// <summary>
		/// An entry that reaches zero is dropped; an absent type is ignored.
		/// </summary>
		public void remove(ResourceType resourceType, int amount)
		{
			ResourceAmount resourceAmount = find(resourceType);
			if (resourceAmount != null)
			{
				resourceAmount.setAmount(resourceAmount.getAmount() - amount);
				if (resourceAmount.getAmount() <= 0)
				{
					mAmounts.Remove(resourceAmount);
				}
			}
		}

		public ResourceAmount get(int index)
		{
			return mAmounts[index];
		}

		public ResourceAmount getAmount(int index)
		{
			return mAmounts[index];
		}

		/// <summary>
		/// Zero for a type that is not in the list.
		/// </summary>
		public int getAmount(ResourceType resourceType)
		{
			ResourceAmount resourceAmount = find(resourceType);
			return resourceAmount != null ? resourceAmount.getAmount() : 0;
		}

		/// <summary>
		/// Number of entries (types), not units; see getTotalAmount.
		/// </summary>
		public int getCount()
		{
			return mAmounts.Count;
		}

		public int getTotalAmount()
		{
			int total = 0;
			foreach (ResourceAmount resourceAmount in mAmounts)
			{
				total += resourceAmount.getAmount();
			}

			return total;
		}

		public bool containsResourceType(ResourceType resourceType)
		{
			return find(resourceType) != null;
		}

		public bool isEmpty()
		{
			return mAmounts.Count == 0;
		}

		public string getName()
		{
			return mName;
		}

		public void setName(string name)
		{
			mName = name;
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name);
			if (mName != null)
			{
				Serialization.serializeString(node, "name", mName);
			}

			foreach (ResourceAmount resourceAmount in mAmounts)
			{
				XmlNode amountNode = Serialization.createNode(node, "resource-amount");
				Serialization.serializeString(amountNode, "resource-type", resourceAmount.getResourceType().GetType().Name);
				Serialization.serializeInt(amountNode, "amount", resourceAmount.getAmount());
			}
		}

		/// <summary>
		/// Amounts are added to the ones already held.
		/// </summary>
		public void deserialize(XmlNode node)
		{
			if (node["name"] != null)
			{
				mName = Serialization.deserializeString(node["name"]);
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "resource-amount")
				{
					add(ResourceTypeList.find(Serialization.deserializeString(child["resource-type"])), Serialization.deserializeInt(child["amount"]));
				}
			}
		}

		private ResourceAmount find(ResourceType resourceType)
		{
			foreach (ResourceAmount resourceAmount in mAmounts)
			{
				if (resourceAmount.getResourceType() == resourceType)
				{
					return resourceAmount;
				}
			}

			return null;
		}
	}
}
