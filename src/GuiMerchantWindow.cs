/*
 * Runs one trading session with a merchant ship. The constructor pauses time, starts trading and
 * sets up four ProductAmounts: the merchant's stock, the base's tradeable counts and two empty
 * trade lists. Each click moves a product one unit, or ten with Shift, between a stock list and
 * its matching trade list. Every move rebuilds the whole window through updateUi, which also
 * recomputes the trade values and whether Trade is enabled. Closing the window records a Result,
 * and destroy acts on it. Trade hands both trade lists to the ship. Dismiss and Cancel remove the
 * trading marks and cancel trading, Dismiss also dismisses the ship, and time is then unpaused.
 */
using UnityEngine;

namespace Planetbase
{
	// Window for trading with a merchant.
	public class GuiMerchantWindow : GuiWindow
	{
		/// <summary>
		/// Chosen by the button or cancel path that closes the window, then read in destroy.
		/// </summary>
		private enum Result
		{
			Trade,
			Dismiss,
			Cancel
		};

		/// <summary>
		/// These sections are replaced with fresh ones on every updateUi call.
		/// </summary>
		private GuiSectionItem mMerchantStock = new GuiSectionItem(StringList.get("merchant_stock"));
		private GuiSectionItem mMerchantTrade = new GuiSectionItem(StringList.get("merchant_trade"));
		private GuiSectionItem mBaseTrade = new GuiSectionItem(StringList.get("base_trade"));
		private GuiSectionItem mBaseStock = new GuiSectionItem(StringList.get("base_stock"));
		private GuiIndicatorItem mCargoIndicator;
		private ProductAmounts mMerchantStockAmounts;
		private ProductAmounts mMerchantTradeAmounts;
		private ProductAmounts mBaseStockAmounts;
		private ProductAmounts mBaseTradeAmounts;
		private MerchantShip mMerchantShip;
		/// <summary>
		/// Starts as Cancel, so destroy cancels the trade unless Trade or Dismiss set another
		/// value.
		/// </summary>
		private Result mResult = Result.Cancel;

		public GuiMerchantWindow(MerchantShip merchantShip) : base(new GuiLabelItem(StringList.get("trading"), ResourceList.StaticIcons.Trade))
		{
			mHelpId = "trading";

			// Matched by the unpause at the end of destroy, whatever the result.
			Singleton<TimeManager>.getInstance().pause();

			mMerchantShip = merchantShip;

			merchantShip.startTrading();

			string title = StringList.get("merchant_cargo") + " (" + StringList.get("merchant_stock") + " + " + StringList.get("base_trade") + ")";
			mCargoIndicator = new GuiIndicatorItem(new Indicator(title, null, IndicatorType.Cargo, 0.0f, merchantShip.getMaxCargoSpace()));
			mCargoIndicator.setHeight(GuiStyles.getIconSizeSmall() * 1.25f);

			// Starts from the ship's amounts through clone, or from an empty set when the ship has
			// none.
			if (merchantShip.getProductAmounts() != null)
				mMerchantStockAmounts = merchantShip.getProductAmounts().clone();
			else
				mMerchantStockAmounts = new ProductAmounts();

			mMerchantTradeAmounts = new ProductAmounts();
			mBaseStockAmounts = new ProductAmounts(Resource.calculateTradeableCounts());
			mBaseTradeAmounts = new ProductAmounts();

			updateUi();
		}

		/// <summary>
		/// Counts what the ship will carry after the trade: its remaining stock plus what the base
		/// is selling. Items the merchant is selling leave the ship, so they are not counted. For
		/// example, stock using 20 and base trade using 15 gives 35.
		/// </summary>
		private int getCargoUsedSpace()
		{
			return mMerchantStockAmounts.getCargoSpace() + mBaseTradeAmounts.getCargoSpace();
		}

		private void updateUi()
		{
			mRootItem.clear();

			Indicator cargoIndicator = mCargoIndicator.getIndicator();
			cargoIndicator.setValue(getCargoUsedSpace());

			int baseTradeValue = mBaseTradeAmounts.getValue();
			int commission = mMerchantShip.getCommission();
			// Adds the commission in integer percent, rounding down. With a commission of 20 and a
			// merchant value of 50, this gives 120*50/100=60. A base value of 70 then leaves a
			// profit of 10.
			int merchantTradeValue = (100 + commission) * mMerchantTradeAmounts.getValue() / 100;
			int profit = baseTradeValue - merchantTradeValue;

			// Header row.
			{
				GuiRowItem row = new GuiRowItem(3);
				row.addChild(new GuiLabelItem(mMerchantShip.getMerchantName(), mMerchantShip.getMerchantIcon()));
				row.addChild(new GuiWindowSpacing(1.0f));
				row.addChild(mCargoIndicator);
				mRootItem.addChild(row);
			}

			mRootItem.addChild(new GuiLabelItem(mMerchantShip.getMerchantDescription()));

			mMerchantStock = new GuiSectionItem(StringList.get("merchant_stock"));
			mMerchantTrade = new GuiSectionItem(StringList.get("merchant_trade"));
			mBaseTrade = new GuiSectionItem(StringList.get("base_trade"));
			mBaseStock = new GuiSectionItem(StringList.get("base_stock"));

			mRootItem.addChild(mMerchantStock);
			mRootItem.addChild(mMerchantTrade);
			mRootItem.addChild(mBaseTrade);
			mRootItem.addChild(mBaseStock);

			// Disable Trade button if don't have enough resources or don't have enough cargo space.
			bool canTrade = profit >= 0 && baseTradeValue > 0 && merchantTradeValue > 0 && cargoIndicator.getValue() <= cargoIndicator.getMax();

			fillResources(mMerchantStock, mMerchantStockAmounts, onMerchantStockClicked, 2);
			fillResources(mMerchantTrade, mMerchantTradeAmounts, onMerchantTradeClicked, 2, merchantTradeValue, canTrade, commission);
			fillResources(mBaseStock, mBaseStockAmounts, onBaseStockClicked, 2);
			fillResources(mBaseTrade, mBaseTradeAmounts, onBaseTradeClicked, 2, baseTradeValue, canTrade);

			mRootItem.addChild(new GuiWindowSpacing(1.0f));

			GuiRowItem buttonsRow = new GuiRowItem(4);
			mRootItem.addChild(buttonsRow);

			GuiLabelItem tradeItem = new GuiLabelItem(StringList.get("trade"), ResourceList.StaticIcons.Trade);
			tradeItem.addCallback(onTrade);

			GuiLabelItem dismissItem = new GuiLabelItem(StringList.get("dismiss"), ResourceList.StaticIcons.Cancel);
			dismissItem.addCallback(onDismiss);

			buttonsRow.addChild(new GuiLabelItem(string.Empty));
			buttonsRow.addChild(tradeItem);
			buttonsRow.addChild(dismissItem);

			tradeItem.setEnabled(canTrade);
		}

		/// <summary>
		/// Lays out up to seven product labels per row and pads the section to the given number of
		/// rows. It then adds either a value line, shown red when trading is blocked, or a
		/// no-resources message. Stock sections pass value -1, so an empty stock drops one padding
		/// row to make room for the message. An empty trade section passes a value of 0 and keeps
		/// its rows.
		/// </summary>
		private void fillResources(GuiSectionItem section, ProductAmounts amounts, GuiDefinitions.Callback callback, int rows, int value = -1, bool canTrade = true, int commission = -1)
		{
			Color color = canTrade ? Color.white : Color.red;
			int lineCount = 1;
			GuiRowItem currentRow = new GuiRowItem(7);
			bool hasResource = false;

			if (amounts != null)
			{
				foreach (ProductAmount productAmount in amounts)
				{
					Product product = productAmount.getProduct();

					hasResource = true;

					string tooltip = StringList.get("tooltip_product", product.getName(), product.getValue().ToString());
					GuiLabelItem label = new GuiLabelItem(productAmount.getAmount().ToString(), product.getIcon(), tooltip);
					label.addCallback(callback, product);
					// Checked before adding, so a new row starts only when an eighth label
					// arrives.
					if (currentRow.getChildren().Count >= 7)
					{
						section.addChild(currentRow);
						currentRow = new GuiRowItem(7);
					}
					label.setMultiClickId(product.getName());

					++lineCount;

					currentRow.addChild(label);
				}

				section.addChild(currentRow);
			}

			for (int i = section.getChildren().Count; i < rows; ++i)
			{
				GuiRowItem row = new GuiRowItem(7);
				section.addChild(row);
			}

			// A commission of -1 means none was passed, which picks the plain value string. The
			// merchant trade section passes its commission.
			if (value > 0)
			{
				string text;
				if (commission == -1)
					text = StringList.get("value", value.ToString());
				else
					text = StringList.get("value_commission", value.ToString(), commission.ToString());

				GuiLabelItem valueLabel = new GuiLabelItem(text);
				valueLabel.setColor(color);
				section.addChild(valueLabel);
			}
			else if (!hasResource)
			{
				GuiLabelItem noResourcesLabel = new GuiLabelItem(StringList.get("no_resources_available"));

				if (value == -1)
					section.removeLastChild();

				section.addChild(noResourcesLabel);
			}
		}

		public void onMerchantStockClicked(object parameter)
		{
			Product product = (Product)parameter;

			// Shift moves ten units. The loop stops early when this product's stock runs out.
			int count = Event.current.shift ? 10 : 1;
			for (int i = 0; i < count && mMerchantStockAmounts.getProductCount(product) > 0; ++i)
			{
				mMerchantStockAmounts.remove(product, 1);
				mMerchantTradeAmounts.add(product, 1);
				// Runs inside the loop, so the window is rebuilt once for each unit moved.
				updateUi();
			}
		}

		public void onBaseStockClicked(object parameter)
		{
			Product product = (Product)parameter;

			int count = Event.current.shift ? 10 : 1;
			// Each unit must also be marked for this ship. The loop stops at the first mark that
			// fails, so unmarked units stay in base stock.
			for (int i = 0; i < count && mBaseStockAmounts.getProductCount(product) > 0 && product.markForTrading(mMerchantShip); ++i)
			{
				mBaseStockAmounts.remove(product, 1);
				mBaseTradeAmounts.add(product, 1);
			}
			updateUi();
		}

		public void onMerchantTradeClicked(object parameter)
		{
			Product product = (Product)parameter;

			int count = Event.current.shift ? 10 : 1;
			for (int i = 0; i < count && mMerchantTradeAmounts.getProductCount(product) > 0; ++i)
			{
				mMerchantStockAmounts.add(product, 1);
				mMerchantTradeAmounts.remove(product, 1);

				updateUi();
			}
		}

		public void onBaseTradeClicked(object parameter)
		{
			Product product = (Product)parameter;

			int count = Event.current.shift ? 10 : 1;
			for (int i = 0; i < count && mBaseTradeAmounts.getProductCount(product) > 0; ++i)
			{
				mBaseStockAmounts.add(product, 1);
				mBaseTradeAmounts.remove(product, 1);

				// Reverses the single mark made for this unit in onBaseStockClicked.
				product.unmarkForTrading(mMerchantShip.getId());
			}
			updateUi();
		}

		public void onTrade(object parameter)
		{
			mResult = Result.Trade;
			// The result is set before closing, because destroy reads it.
			base.onCancel();
		}

		public void onDismiss(object parameter)
		{
			mResult = Result.Dismiss;
			base.onCancel();
		}

		/// <summary>
		/// Closing the window in any way other than the two buttons counts as a cancel.
		/// </summary>
		public override void onCancel()
		{
			mResult = Result.Cancel;
			base.onCancel();
		}

		private void cancelTrade()
		{
			mMerchantShip.setSelected(false);
			mMerchantShip.cancelTrading();

			// Removes one mark per unit still listed for sale, undoing every mark left from
			// onBaseStockClicked.
			foreach (ProductAmount productAmount in mBaseTradeAmounts)
				for (int i = 0; i < productAmount.getAmount(); ++i)
					productAmount.getProduct().unmarkForTrading(mMerchantShip.getId());
		}

		public override void destroy()
		{
			switch (mResult)
			{
			case Result.Trade:
				mMerchantShip.onTradeAgreed(mBaseTradeAmounts, mMerchantTradeAmounts);
				break;
			case Result.Dismiss:
				cancelTrade();
				mMerchantShip.dismiss();
				break;
			default:
				cancelTrade();
				break;
			}

			Singleton<TimeManager>.getInstance().unpause();
		}

		public override GuiWindow.Exclusivity getExclusivity()
		{
			return Exclusivity.PartiallyExclusive;
		}

		public override float getWidth()
		{
			// Scales with screen height, for example 810 pixels on a 1080-pixel screen.
			return Screen.height * 0.75f;
		}
	}
}
