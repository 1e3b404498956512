using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// A trader of one merchant category. While it is landed the player trades with it in the
	/// merchant window: what the merchant sells is unloaded behind the ship at once, and what the
	/// colony sells is carried to the ship by the colonists. The ship leaves when dismissed, once
	/// everything it bought has been delivered, or when nobody trades with it in time.
	/// </summary>
	public class MerchantShip : LandingShip
	{
		/// <summary>
		/// Landed time after which a merchant nobody traded with leaves.
		/// </summary>
		private const float WaitTime = 240.0f;

		/// <summary>
		/// Landed time after which the merchant leaves even with deliveries missing.
		/// </summary>
		private const float MaxStayTime = 900.0f;

		/// <summary>
		/// How close to the trade point a carrier has to come to hand over its resource.
		/// </summary>
		private const float DeliveryDistance = 2.0f;

		private MerchantCategory mCategory;

		/// <summary>
		/// Percentage added to the value of what the merchant sells.
		/// </summary>
		private int mCommission;

		private ProductAmounts mProductAmounts;

		/// <summary>
		/// Goods bought from the colony and not yet delivered; null until the first trade.
		/// </summary>
		private ProductAmounts mNeededProducts;

		private bool mTrading;
		private bool mTradeAgreed;
		private bool mDismissed;

		/// <summary>
		/// A challenge may restrict the categories; otherwise any category is equally likely. The
		/// commission is 10 to 30 percent.
		/// </summary>
		protected override void init(Module targetModule, LandingShip.Size size, VisitorShipType visitorShipType)
		{
			base.init(targetModule, size, visitorShipType);
			GameplayModifier restriction = Singleton<ChallengeManager>.getInstance().getGameplayModifier(GameplayModifierType.RestrictedTradingShips);
			if (restriction != null)
			{
				MerchantCategory[] categories = restriction.getMerchantCategories();
				mCategory = categories[Random.Range(0, categories.Length)];
			}
			else
			{
				mCategory = (MerchantCategory)Random.Range(0, (int)MerchantCategory.Count);
			}
			mCommission = Random.Range(10, 31);
			fillStock();
		}

		/// <summary>
		/// Half the cargo space is filled with random units of the category's resources, plus the
		/// enabled bots for electronics. The category's techs not yet acquired are offered once
		/// each unless the challenge disables them, and 50 to 200 coins pay for what the colony
		/// sells.
		/// </summary>
		private void fillStock()
		{
			List<Product> products = new List<Product>();
			foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
			{
				if (!resourceType.isInmaterial() && resourceType.getMerchantCategory() == mCategory)
				{
					products.Add(new ProductResource(resourceType));
				}
			}
			if (mCategory == MerchantCategory.Electronics)
			{
				foreach (Specialization specialization in SpecializationList.getBotSpecializations())
				{
					if (Singleton<TechManager>.getInstance().isBotSpecializationEnabled(specialization))
					{
						products.Add(new ProductBot(specialization));
					}
				}
			}

			mProductAmounts = new ProductAmounts();
			for (int i = 0; i < getMaxCargoSpace() * 0.5f; ++i)
			{
				mProductAmounts.add(products[Random.Range(0, products.Count)], 1);
			}

			if (!Singleton<ChallengeManager>.getInstance().isGameplayModifierActive(GameplayModifierType.DisableTraderTechs))
			{
				foreach (Tech tech in TypeList<Tech, TechList>.get())
				{
					if (tech.getMerchantCategory() == mCategory && !Singleton<TechManager>.getInstance().isAcquired(tech))
					{
						mProductAmounts.add(new ProductTech(tech), 1);
					}
				}
			}

			mProductAmounts.add(new ProductResource(ResourceTypeList.CoinsInstance), Random.Range(50, 201));
		}

		/// <summary>
		/// The id picks the model, so a loaded ship keeps it.
		/// </summary>
		protected override GameObject getPrefab()
		{
			GameObject[] prefabs = (mSize == Size.Regular) ? ResourceList.getInstance().Ships.MerchantSmall : ResourceList.getInstance().Ships.MerchantLarge;
			return prefabs[mId % prefabs.Length];
		}

		public override void update(float timeStep)
		{
			if (mNeededProducts != null && isLanded())
			{
				collectDeliveries();
			}
			base.update(timeStep);
		}

		/// <summary>
		/// A carrier walking to this ship with a resource marked for it hands the resource over
		/// once it is near the trade point.
		/// </summary>
		private void collectDeliveries()
		{
			Vector3 tradePosition = getTradePosition();
			for (int i = mTargeters.Count - 1; i >= 0; --i)
			{
				Character character = mTargeters[i] as Character;
				if (character != null && character.isLoaded())
				{
					Resource resource = character.getLoadedResource();
					if (resource.isTraded() && resource.getTraderId() == mId && (character.getPosition() - tradePosition).magnitude < DeliveryDistance)
					{
						mNeededProducts.remove(new ProductResource(resource.getResourceType()), 1);
						character.destroyResource();
					}
				}
			}
		}

		/// <summary>
		/// Behind the ship, where the carriers wait (see AiRuleGoTradeLoadedResources).
		/// </summary>
		private Vector3 getTradePosition()
		{
			return getPosition() - getDirection() * getRadius();
		}

		/// <summary>
		/// Never while the merchant window is open; otherwise once dismissed, once a trade is fully
		/// delivered, after the wait without any trade, or after the longest stay.
		/// </summary>
		protected override bool canTakeOff()
		{
			if (mTrading || !base.canTakeOff())
			{
				return false;
			}
			if (mDismissed || mStateTime > MaxStayTime)
			{
				return true;
			}
			return mTradeAgreed ? mNeededProducts.getCount() == 0 : mStateTime > WaitTime;
		}

		public bool canTrade()
		{
			return isLanded() && !mDismissed;
		}

		public void startTrading()
		{
			mTrading = true;
		}

		public void cancelTrading()
		{
			mTrading = false;
		}

		public void dismiss()
		{
			mDismissed = true;
		}

		/// <summary>
		/// bought is what the merchant buys from the colony, sold what it sells to it. The sold
		/// goods are unloaded behind the ship, except that bots stay in stock when the challenge
		/// makes them infinite. Bought inmaterial goods are taken at once; the rest is waited for.
		/// </summary>
		public void onTradeAgreed(ProductAmounts bought, ProductAmounts sold)
		{
			mTrading = false;
			mTradeAgreed = true;

			bool infiniteBots = Singleton<ChallengeManager>.getInstance().isGameplayModifierActive(GameplayModifierType.InfiniteTraderBots);
			Vector3 deliveryPosition = getPosition() - getDirection() * (getRadius() + 3.0f);
			foreach (ProductAmount productAmount in sold)
			{
				if (!infiniteBots || !(productAmount.getProduct() is ProductBot))
				{
					mProductAmounts.remove(productAmount.getProduct(), productAmount.getAmount());
				}
				productAmount.getProduct().instantiate(deliveryPosition, productAmount.getAmount());
			}

			if (mNeededProducts == null)
			{
				mNeededProducts = new ProductAmounts();
			}
			foreach (ProductAmount productAmount in bought)
			{
				if (!productAmount.getProduct().deinstantiateInmaterial(productAmount.getAmount()))
				{
					mNeededProducts.add(productAmount.getProduct(), productAmount.getAmount());
				}
			}
		}

		/// <summary>
		/// Goods still owed to a leaving ship are freed for the colony again.
		/// </summary>
		public override void destroy()
		{
			if (mNeededProducts != null)
			{
				foreach (ProductAmount productAmount in mNeededProducts)
				{
					for (int i = 0; i < productAmount.getAmount(); ++i)
					{
						productAmount.getProduct().unmarkForTrading(mId);
					}
				}
			}
			base.destroy();
		}

		public ProductAmounts getProductAmounts()
		{
			return mProductAmounts;
		}

		public ProductAmounts getNeededProducts()
		{
			return mNeededProducts;
		}

		public float getMaxCargoSpace()
		{
			return (mSize == Size.Regular) ? 40.0f : 80.0f;
		}

		public int getCommission()
		{
			return mCommission;
		}

		public string getMerchantName()
		{
			return StringList.get("merchant_" + Util.camelCaseToLowercase(mCategory.ToString()));
		}

		public string getMerchantDescription()
		{
			return StringList.get("merchant_" + Util.camelCaseToLowercase(mCategory.ToString()) + "_description");
		}

		public Texture2D getMerchantIcon()
		{
			return ResourceList.StaticIcons.Trade;
		}

		protected override void serialize(XmlNode parent, string name)
		{
			base.serialize(parent, name);
			XmlNode node = parent.LastChild;
			Serialization.serializeInt(node, "category", (int)mCategory);
			Serialization.serializeInt(node, "commission", mCommission);
			Serialization.serializeBool(node, "trade-agreed", mTradeAgreed);
			Serialization.serializeBool(node, "dismissed", mDismissed);
			mProductAmounts.serialize(node, "product-amounts");
			if (mNeededProducts != null)
			{
				mNeededProducts.serialize(node, "needed-products");
			}
		}

		protected override void deserialize(XmlNode node)
		{
			base.deserialize(node);
			mCategory = (MerchantCategory)Serialization.deserializeInt(node["category"]);
			mCommission = Serialization.deserializeInt(node["commission"]);
			mTradeAgreed = Serialization.deserializeBool(node["trade-agreed"]);
			mDismissed = Serialization.deserializeBool(node["dismissed"]);
			mProductAmounts = new ProductAmounts();
			mProductAmounts.deserialize(node["product-amounts"]);
			XmlNode neededNode = node["needed-products"];
			if (neededNode != null)
			{
				mNeededProducts = new ProductAmounts();
				mNeededProducts.deserialize(neededNode);
			}
		}
	}
}
