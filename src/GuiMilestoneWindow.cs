/*
 * Shows a reached milestone's name in a large font and its text in a scroll area one fifth of the
 * screen height tall. An OK button calls the callback the caller supplied.
 */
using UnityEngine;

namespace Planetbase
{
	// Window to notify the player that a milestone has been reached.
	public class GuiMilestoneWindow : GuiWindow
	{
		public GuiMilestoneWindow(Milestone milestone, GuiDefinitions.Callback onCancelCallback) : base(new GuiLabelItem(StringList.get("milestone_reached"), ResourceList.StaticIcons.Milestone))
		{
			mRootItem.addChild(new GuiLabelItem(milestone.getName(), null, null, 0, FontSize.Large));
			GuiScrollTextItem textItem = new GuiScrollTextItem(milestone.getText());
			textItem.setHeight(Screen.height * 0.2f);
			mRootItem.addChild(textItem);
			mRootItem.addChild(new GuiButtonItem(StringList.get("ok"), onCancelCallback));
		}
	}
}
