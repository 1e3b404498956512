/*
 * Lists every milestone in a two-column grid, with a completed or uncompleted gauge icon and the
 * description as the tooltip.
 */
using UnityEngine;

namespace Planetbase
{
	public class GuiMilestonesWindow : GuiWindow
	{
		public GuiMilestonesWindow() : base(new GuiLabelItem(StringList.get("milestones")))
		{
			GuiRowItem currentRow = new GuiRowItem(2);
			mRootItem.addChild(currentRow);

			foreach (Milestone milestone in TypeList<Milestone, MilestoneList>.get())
			{
				bool completed = Singleton<MilestoneManager>.getInstance().isCompleted(milestone);
				Texture2D icon = completed ? ResourceList.getInstance().TextureMilestoneGaugeCompleted : ResourceList.getInstance().TextureMilestoneGauge;
				currentRow.addChild(new GuiLabelItem(milestone.getName(), icon, milestone.getDescription(), GuiLabelItem.FlagNobackground));

				// A new row is added to the root as soon as the current one fills. With an even
				// number of milestones, the last row stays empty.
				if (currentRow.getChildren().Count >= 2)
				{
					currentRow = new GuiRowItem(2);
					mRootItem.addChild(currentRow);
				}
			}
		}

		public override float getWidth()
		{
			// Sized from screen height, for example 810 pixels on a 1080-pixel screen.
			return Screen.height * 0.75f;
		}
	}
}
