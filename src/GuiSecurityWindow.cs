/*
 * Lets the player pick the colony alert state with three checkboxes that act as radio buttons.
 * Each box starts ticked only if it matches the SecurityManager's current state. Choosing a level
 * sets that state and unticks the other two. Unticking the active level ticks it again, so exactly
 * one stays selected.
 */
using UnityEngine;

namespace Planetbase
{
	public class GuiSecurityWindow : GuiWindow
	{
		private GuiLabelItem mNoAlertItem;
		private GuiLabelItem mYellowAlertItem;
		private GuiLabelItem mRedAlertItem;

		public GuiSecurityWindow() : base(new GuiLabelItem(StringList.get("security_controls"), ResourceList.StaticIcons.Security))
		{
			mHelpId = "security_controls";

			GuiSectionItem alertStateSection = new GuiSectionItem(StringList.get("alert_state"));

			mNoAlertItem = new GuiLabelItem(StringList.get("no_alert"), ResourceUtil.loadIconColor("Security/icon_no_alert"), StringList.get("tooltip_no_alert"));
			// The yellow and red icons are tinted with the low and extremely-low UI colors.
			mYellowAlertItem = new GuiLabelItem(StringList.get("yellow_alert"), ResourceUtil.loadIconColor("Security/icon_yellow_alert", GuiStyles.UiColorLow), StringList.get("tooltip_yellow_alert"));
			mRedAlertItem = new GuiLabelItem(StringList.get("red_alert"), ResourceUtil.loadIconColor("Security/icon_red_alert", GuiStyles.UiColorExtremelyLow), StringList.get("tooltip_red_alert"));

			AlertState alertState = Singleton<SecurityManager>.getInstance().getAlertState();
			mNoAlertItem.addCheckbox(new RefBool(alertState == AlertState.NoAlert), onNoAlert);
			mYellowAlertItem.addCheckbox(new RefBool(alertState == AlertState.YellowAlert), onYellowAlert);
			mRedAlertItem.addCheckbox(new RefBool(alertState == AlertState.RedAlert), onRedAlert);

			alertStateSection.addChild(mNoAlertItem);
			alertStateSection.addChild(mYellowAlertItem);
			alertStateSection.addChild(mRedAlertItem);

			mRootItem.addChild(alertStateSection);
		}

		public override float getWidth()
		{
			// Sized from screen height, for example 648 pixels on a 1080-pixel screen.
			return Screen.height * 0.6f;
		}

		private void onNoAlert(object parameter)
		{
			// A ticked box means No Alert was chosen: it is applied and the others are cleared. An
			// unticked box is re-ticked, so the active level cannot be cleared.
			if (mNoAlertItem.isTicked())
			{
				Singleton<SecurityManager>.getInstance().setAlertState(AlertState.NoAlert);
				mYellowAlertItem.setTicked(false);
				mRedAlertItem.setTicked(false);
			}
			else
				mNoAlertItem.setTicked(true);
		}

		private void onYellowAlert(object parameter)
		{
			// Same pattern as onNoAlert, for Yellow Alert.
			if (mYellowAlertItem.isTicked())
			{
				Singleton<SecurityManager>.getInstance().setAlertState(AlertState.YellowAlert);
				mNoAlertItem.setTicked(false);
				mRedAlertItem.setTicked(false);
			}
			else
				mYellowAlertItem.setTicked(true);
		}

		private void onRedAlert(object parameter)
		{
			// Same pattern as onNoAlert, for Red Alert.
			if (mRedAlertItem.isTicked())
			{
				Singleton<SecurityManager>.getInstance().setAlertState(AlertState.RedAlert);
				mNoAlertItem.setTicked(false);
				mYellowAlertItem.setTicked(false);
			}
			else
				mRedAlertItem.setTicked(true);
		}
	}
}
