/*
 * Keeps a named tally of products keyed by product id, merging repeated adds into one entry and
 * dropping an entry once removals bring it to zero or below. Totals for value, cargo space and
 * item count are recomputed on each call by walking the entries. deserialize feeds each stored
 * entry back through add, so duplicate ids in the file are summed.
 */
using System.Collections.Generic;
using System.Xml;

namespace Planetbase
{
	public class ProductAmounts
	{
		private string mName;
		/// <summary>
		/// Keyed by product id, so product objects sharing an id share one entry that keeps the
		/// first product object seen.
		/// </summary>
		private Dictionary<string, ProductAmount> mProductAmounts = new Dictionary<string, ProductAmount>();

		public ProductAmounts()
		{
		}

		/// <summary>
		/// A null list leaves the tally empty; each resource type goes through add, so repeated
		/// types are summed.
		/// </summary>
		public ProductAmounts(ResourceAmounts resourceAmounts)
		{
			if (resourceAmounts != null)
			{
				foreach (ResourceAmount resourceAmount in resourceAmounts)
				{
					add(new ProductResource(resourceAmount.getResourceType()), resourceAmount.getAmount());
				}
			}
		}

		public IEnumerator<ProductAmount> GetEnumerator()
		{
			return mProductAmounts.Values.GetEnumerator();
		}

		/// <summary>
		/// Entries are new ProductAmount objects, so changing amounts in the copy leaves this tally
		/// alone; products are shared and the name is not copied.
		/// </summary>
		public ProductAmounts clone()
		{
			// Initialize with clone of stored amounts.
			ProductAmounts r_productAmounts = new ProductAmounts();
			foreach (ProductAmount productAmount in mProductAmounts.Values)
			{
				r_productAmounts.mProductAmounts.Add(productAmount.getProduct().getId(), new ProductAmount(productAmount.getProduct(), productAmount.getAmount()));
			}

			return r_productAmounts;
		}

		/// <summary>
		/// Sums into an existing entry: adding 3 then 2 of one id leaves a single entry of 5.
		/// </summary>
		public void add(Product product, int amount)
		{
			ProductAmount existingAmount = null;
			string id = product.getId();
			if (mProductAmounts.TryGetValue(id, out existingAmount))
			{
				// Add to existing amount.
				existingAmount.setAmount(existingAmount.getAmount() + amount);
			}
			else
			{
				// Create a new entry.
				mProductAmounts.Add(id, new ProductAmount(product, amount));
			}
		}

		public int getProductCount(Product product)
		{
			ProductAmount productAmount = null;
			if (mProductAmounts.TryGetValue(product.getId(), out productAmount))
			{
				return productAmount.getAmount();
			}

			return 0;
		}

		/// <summary>
		/// An unknown id is ignored; holding 4 and removing 6 deletes the entry instead of storing
		/// a negative count.
		/// </summary>
		public void remove(Product product, int amount)
		{
			ProductAmount productAmount = null;
			string productId = product.getId();
			if (mProductAmounts.TryGetValue(productId, out productAmount))
			{
				int newAmount = productAmount.getAmount() - amount;
				if (newAmount > 0)
				{
					productAmount.setAmount(newAmount);
				}
				else
				{
					mProductAmounts.Remove(productId);
				}
			}
		}

		/// <summary>
		/// Weights each amount by product value, e.g. 3 items worth 10 plus 2 worth 5 give 40.
		/// </summary>
		public int getValue()
		{
			int r_value = 0;
			foreach (ProductAmount productAmount in mProductAmounts.Values)
			{
				r_value += productAmount.getProduct().getValue() * productAmount.getAmount();
			}

			return r_value;
		}

		public int getCount()
		{
			return mProductAmounts.Count;
		}

		public int getCargoSpace()
		{
			int r_cargoSpace = 0;
			foreach (ProductAmount productAmount in mProductAmounts.Values)
			{
				r_cargoSpace += productAmount.getProduct().getCargoSpace() * productAmount.getAmount();
			}

			return r_cargoSpace;
		}

		public int getTotalAmount()
		{
			int r_totalAmount = 0;
			foreach (ProductAmount productAmount in mProductAmounts.Values)
			{
				r_totalAmount += productAmount.getAmount();
			}

			return r_totalAmount;
		}

		public void setName(string name)
		{
			mName = name;
		}

		public string getName()
		{
			return mName;
		}

		public void serialize(XmlNode parent, string name)
		{
			XmlNode productAmountsNode = Serialization.createNode(parent, name, null);

			Serialization.serializeString(productAmountsNode, "name", mName);
			foreach (ProductAmount productAmount in mProductAmounts.Values)
			{
				productAmount.serialize(productAmountsNode, "product-amount");
			}
		}

		/// <summary>
		/// Entries merge into whatever the tally already holds rather than replacing it.
		/// </summary>
		public void deserialize(XmlNode node)
		{
			mName = Serialization.deserializeString(node["name"]);

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "product-amount")
				{
					ProductAmount productAmount = new ProductAmount();
					productAmount.deserialize(child);
					add(productAmount.getProduct(), productAmount.getAmount());
				}
			}
		}
	}
}
