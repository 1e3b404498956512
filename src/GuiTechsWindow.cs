/*
 * Lists every tech in a two-column grid with its icon, name and description tooltip. Techs not yet
 * acquired are shown disabled.
 */
using UnityEngine;

namespace Planetbase
{
	public class GuiTechsWindow : GuiWindow
	{
		public GuiTechsWindow() : base(new GuiLabelItem(StringList.get("techs")))
		{
			GuiRowItem currentRow = new GuiRowItem(2);
			mRootItem.addChild(currentRow);

			foreach (Tech tech in TypeList<Tech, TechList>.get())
			{
				bool acquired = Singleton<TechManager>.getInstance().isAcquired(tech);
				Texture2D icon = tech.getIcon();
				GuiLabelItem guiItem = new GuiLabelItem(tech.getName(), icon, tech.getDescription());
				guiItem.setEnabled(acquired);
				currentRow.addChild(guiItem);

				// A new row is added to the root once the current row holds two techs. With an
				// even number of techs, the last row stays empty.
				if (currentRow.getChildren().Count >= 2)
				{
					currentRow = new GuiRowItem(2);
					mRootItem.addChild(currentRow);
				}
			}
		}

		public override float getWidth()
		{
			return Screen.height * 0.75f;
		}
	}
}
