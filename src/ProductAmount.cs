/*
 * Pairs a product with a count and saves or loads both under one XML node, with the product nested
 * as "product" and the count stored as "amount".
 */
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class ProductAmount
	{
		public ProductAmount(Product product, int amount)
		{
			mProduct = product;
			mAmount = amount;
		}
		
		/// <summary>
		/// Leaves the product null, so deserialize must run before getValue or ToString is called.
		/// </summary>
		public ProductAmount()
		{
		}
		
		public Product getProduct()
		{
			return mProduct;
		}

		public int getAmount()
		{
			return mAmount;
		}
		
		public void setAmount(int amount)
		{
			mAmount = amount;
		}
		
		public void serialize(XmlNode parent, string name)
		{
			XmlNode node = Serialization.createNode(parent, name, null);
			mProduct.serialize(node, "product");
			Serialization.serializeInt(node, "amount", mAmount);
		}
		
		public void deserialize(XmlNode node)
		{
			XmlNode productNode = node["product"];
			// The concrete product class is rebuilt from the type name that its serialize stored
			// on the node, and the product then reads its own fields.
			mProduct = Product.create(Serialization.deserializeType(productNode));
			mProduct.deserialize(productNode);
			mAmount = Serialization.deserializeInt(node["amount"]);
		}
		
		public int getValue()
		{
			// The total is the unit value times the count: for example, 12 per unit and 5 units
			// give 60.
			return mProduct.getValue() * mAmount;
		}
		
		public override string ToString()
		{
			return mProduct.getName() + ": " + mAmount;
		}

		private Product mProduct = null;
		private int mAmount = 0;
	}
}
