using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Draws a GuiMenu as a box of icon buttons in the rect GuiMenu.getRect gives, row by row, and
	/// runs the callback of the item clicked. Items that are disabled or whose required module is
	/// not built are drawn greyed out.
	/// </summary>
	public class GuiMenuRenderer
	{
		public void render(GuiRenderer renderer, GuiMenu menu)
		{
			Rect rect = menu.getRect();
			float iconSize = GuiStyles.getIconSize();
			float iconMargin = GuiStyles.getIconMargin() * 0.5f;

			renderer.renderBigBox(rect);
			// The menu name is the tooltip of the box; the buttons drawn over it have their own.
			GUI.Label(rect, renderer.getContent(null, null, menu.getName()));

			List<GuiMenuItem> items = menu.getItems();
			for (int i = 0; i < items.Count; ++i)
			{
				GuiMenuItem item = items[i];
				int column = i % menu.getColumns();
				int row = i / menu.getColumns();
				Rect itemRect = new Rect(rect.x + iconMargin + column * (iconSize + iconMargin), rect.y + iconMargin + row * (iconSize + iconMargin), iconSize, iconSize);

				bool unlocked = item.areRequirementsMet();
				string tooltip = unlocked ? item.getTooltip() : StringList.get("tooltip_requires", item.getRequiredModuleType().getName());
				GUI.enabled = unlocked && item.isEnabled();
				bool clicked = renderer.renderBigButton(itemRect, renderer.getContent(null, item.getIcon(), tooltip), FontSize.Huge, getSound(item));
				if (item.isHighlighted())
				{
					GUI.DrawTexture(itemRect, ResourceList.getInstance().Ui.ButtonBigHighlight);
				}
				GUI.enabled = true;

				if (clicked)
				{
					// The callback may switch or rebuild the menu, so the rest of this one is not
					// drawn this frame.
					item.invokeCallback();
					break;
				}
			}
		}

		/// <summary>
		/// Silent items leave the sound to their callback; a null sound is the default click.
		/// </summary>
		private static SoundDefinition getSound(GuiMenuItem item)
		{
			if (item.hasFlag(GuiMenuItem.FlagSilent))
			{
				return SoundDefinition.NoSound;
			}
			if (item.hasFlag(GuiMenuItem.FlagMenuSwitch))
			{
				return SoundListMenu.getInstance().ButtonClickMenuSwitch;
			}
			if (item.hasFlag(GuiMenuItem.FlagInfo))
			{
				return SoundList.getInstance().ButtonClickInfo;
			}
			return null;
		}
	}
}
