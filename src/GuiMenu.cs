using UnityEngine;
using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Menu element.
	///
	/// A menu is a panel on which to display multiple buttons
	/// in rows and columns: each row contains at most the amount
	/// of columns defined at creation time.
	/// <para>
	/// Each menu element references a number of menu items
	/// which are user interface widgets.
	/// </para>
	/// This class does not handle rendering, it just keeps data
	/// and provides menu metadata methods.
	/// </summary>
	public class GuiMenu
	{
		/// <summary>
		/// Creates a new GUI menu ready to receive menu items.
		/// </summary>
		/// <param name="name">Text to be displayed when the mouse hovers on this menu</param>
		/// <param name="columns">Number of columns available for every menu row</param>
		public GuiMenu(string name, int columns = 5, int flags = 0)
		{
			// Only bit 0 of flags is read. Columns must be positive, since getRect divides by it.
			mName = name;
			mColumns = columns;
			mLastLevel = (flags & FlagLastLevel) != 0;
		}

		/// <summary>
		/// Clears all the menu items.
		/// </summary>
		public void clear()
		{
			// Only the item list is emptied; the back item reference stays, so getBackItem still
			// returns it.
			mItems.Clear();
		}

		/// <summary>
		/// Adds a new item to this menu.
		/// </summary>
		/// <param name="menuItem">The menu item to be added</param>
		public void addItem(GuiMenuItem menuItem)
		{
			mItems.Add(menuItem);
		}

		/// <summary>
		/// Builds a "back to root menu" item and adds it to this menu.
		/// </summary>
		/// <param name="callback">The callback invoked when this item is clicked</param>
		public void addBackItem(GuiDefinitions.Callback callback)
		{
			// The back item switches menu level and, with a null parameter, carries no module
			// requirement, so it is always unlocked. Calling this twice adds two back items, and
			// getBackItem keeps only the last.
			mBackItem = new GuiMenuItem(ResourceList.StaticIcons.Back, StringList.get("back"), callback, null, GuiMenuItem.FlagMenuSwitch);
			mItems.Add(mBackItem);
		}

		/// <summary>
		/// Returns the menu item corresponding to the "back to root menu" link.
		/// This link must have been initialized with addBackItem() previously.
		/// </summary>
		/// <returns>The back item</returns>
		public GuiMenuItem getBackItem()
		{
			// Null until addBackItem has been called.
			return mBackItem;
		}

		/// <summary>
		/// Returns the list of menu items added to this menu.
		/// </summary>
		/// <returns>The menu item list</returns>
		public List<GuiMenuItem> getItems()
		{
			// This is the live list, not a copy, so changes made through it change the menu.
			return mItems;
		}

		/// <summary>
		/// Returns one of the menu items belonging to this menu.
		/// </summary>
		/// <param name="i">The item index</param>
		/// <returns>The menu item at the given index</returns>
		public GuiMenuItem getItem(int i)
		{
			// An index outside 0..getItemCount()-1 throws ArgumentOutOfRangeException.
			return mItems[i];
		}

		/// <summary>
		/// Returns the number of menu items added to this menu.
		/// </summary>
		/// <returns>The menu items total count</returns>
		public int getItemCount()
		{
			return mItems.Count;
		}

		/// <summary>
		/// Returns wether this menu has a "cancel item", which is a link to
		/// cancel the construction panel or go back to previous level.
		/// </summary>
		/// <returns>The cancel item availability</returns>
		public bool hasCancelItem()
		{
			return mHasCancelIten;
		}

		/// <summary>
		/// Returns the text to be displayed when the player hovers the
		/// mouse on the menu icon, and which defines this menu.
		/// </summary>
		/// <returns>The text to be displayed</returns>
		public string getName()
		{
			return mName;
		}

		/// <summary>
		/// Returns the amount of columns per menu row.
		/// </summary>
		/// <returns>The current columns</returns>
		public int getColumns()
		{
			return mColumns;
		}

		/// <summary>
		/// Returns true if this menu was created with the last level flag.
		/// </summary>
		/// <returns>The last level flag</returns>
		public bool isLastlevel()
		{
			return mLastLevel;
		}

		/// <summary>
		/// Returns the panel size needed to lay the items out in rows of mColumns icons, placed
		/// half a margin from the top-left corner.
		/// </summary>
		public Rect getRect()
		{
			int itemCount = mItems.Count;
			float iconSize = GuiStyles.getIconSize();
			// Half the style margin is the gap between icons and around the grid.
			float iconMargin = GuiStyles.getIconMargin() * 0.5f;

			// An empty or single-item menu is still sized for two icons, so the panel never
			// shrinks below two columns.
			if(itemCount < 2)
			{
				itemCount = 2;
			}

			int columnCount = Mathf.Min(itemCount, mColumns);
			// Counts rows beyond the first, whose icon height is added separately below. With 7
			// items and 5 columns, rowCount is (7-1)/5 = 1, so two rows are reserved. With exactly
			// 5 items it is 0, so one row.
			int rowCount = (itemCount - 1) / mColumns;

			// Width holds columnCount icons and columnCount + 2 gaps, and height holds rowCount +
			// 1 icons and rowCount + 3 gaps. For 7 items in 5 columns that is 5 icons and 7 gaps
			// wide, 2 icons and 4 gaps tall.
			return new Rect(
				iconMargin,
				iconMargin,
				iconSize * columnCount + iconMargin * (columnCount + 1) + iconMargin,
				iconSize * rowCount + iconMargin * (rowCount + 1) + iconSize + iconMargin * 2
			);
		}

		private List<GuiMenuItem> mItems = new List<GuiMenuItem>();
		private const int FlagLastLevel = (1 << 0);
		private bool mLastLevel = false;
		private string mName;
		private GuiMenuItem mBackItem;
		private bool mHasCancelIten = false;
		private int mColumns;
	}

	/// <summary>
	/// GUI menu item.
	///
	/// This defines a clickable button within a GuiMenu, which is a kind
	/// of selection panel to construct modules or select think to inspect
	/// or interact with.
	/// <para>
	/// Menu items are the leaf nodes of the GUI menu tree. Each menu item has
	/// a texture icon and a tooltip text for that icon, and can have a set
	/// of flags that influence the menu this item is in.
	/// </para>
	/// <para>
	/// Each menu item calls a single callback delegate when invoked.
	/// </para>
	/// </summary>
	public class GuiMenuItem
	{
		/// <summary>
		/// Flag that indicates that this item will add a new layer to the menu tree.
		/// </summary>
		public const int FlagMenuSwitch = (1 << 0);

		/// <summary>
		/// Flag that marks this item as an information item.
		/// </summary>
		public const int FlagInfo = (1 << 1);

		/// <summary>
		/// Flag that marks this item as silent.
		/// </summary>
		public const int FlagSilent = (1 << 2);

		/// <summary>
		/// Creates a new menu item for a menu layer.
		/// </summary>
		/// <param name="icon">Texture icon to be used in the GUI</param>
		/// <param name="tooltip">Tooltip to be used when the player hovers the mouse onto this item</param>
		/// <param name="callback">Callback to be called when the item is clicked/activated,
		/// passed with the other menu item parameters</param>
		/// <param name="flags">Bitwise flag combination</param>
		public GuiMenuItem(Texture2D icon, string tooltip, GuiDefinitions.Callback callback, int flags = 0)
		{
			// This constructor never sets module requirements, so the item is always unlocked.
			setIcon(icon);
			mTooltip = tooltip;
			mCallback = callback;
			mParameter = null;
			mFlags = flags;
		}

		/// <summary>
		/// Creates a new menu item for modules provided the player has built a given required module.
		/// </summary>
		/// <param name="icon">Texture icon to be used in the GUI</param>
		/// <param name="tooltip">Tooltip to be used when the player hovers the mouse onto this item</param>
		/// <param name="callback">Callback to be called when the item is clicked/activated</param>
		/// <param name="parameter">Passed parameter for the callback information</param>
		/// <param name="flags">Bitwise flag combination</param>
		public GuiMenuItem(Texture2D icon, string tooltip, GuiDefinitions.Callback callback, object parameter, int flags)
		{
			setIcon(icon);
			mTooltip = tooltip;
			mCallback = callback;
			mParameter = parameter;
			mFlags = flags;
			mAlternativeRequiredModuleType = null;
			setModuleRequirements(parameter);
		}

		/// <summary>
		/// Creates a new menu item for modules provided the player has built a given required module,
		/// which can be invoked with a keyboard shortcut.
		/// </summary>
		/// <param name="icon">Texture icon to be used in the GUI</param>
		/// <param name="tooltip">Tooltip to be used when the player hovers the mouse onto this item</param>
		/// <param name="shortcut">A single key shortcut code that will trigger the item callback when pressed</param>
		/// <param name="callback">Callback to be called when the item is clicked/activated</param>
		/// <param name="parameter">Passed parameter for the callback information</param>
		/// <param name="flags">Bitwise flag combination</param>
		public GuiMenuItem(Texture2D icon, string tooltip, KeyCode shortcut, GuiDefinitions.Callback callback = null, object parameter = null, int flags = 0)
		{
			setIcon(icon);
			// The key name is shown highlighted in parentheses after the tooltip.
			mTooltip = tooltip + " (" + Util.buildHighlighted(InputAction.keycodeToString(shortcut)) + ")";
			mCallback = callback;
			mParameter = parameter;
			// The shortcut goes through onShortcut, so it only fires when the item is unlocked and
			// enabled. Each constructed item registers its own handler.
			ShortcutManager.getInstance().addShortcut(shortcut, new GuiDefinitions.Callback(onShortcut), false);
			mFlags = flags;
			mAlternativeRequiredModuleType = null;
			setModuleRequirements(parameter);
		}

		/// <summary>
		/// Creates a new menu item for modules provided the player has built a given required module,
		/// which can be invoked through an action key configured by the player.
		/// </summary>
		/// <param name="icon">Texture icon to be used in the GUI</param>
		/// <param name="tooltip">Tooltip to be used when the player hovers the mouse onto this item</param>
		/// <param name="action">Binding action that will trigger the item callback when pressed</param>
		/// <param name="callback">Callback to be called when the item is clicked/activated</param>
		/// <param name="parameter">Passed parameter for the callback information</param>
		/// <param name="flags">Bitwise flag combination</param>
		public GuiMenuItem(Texture2D icon, string tooltip, ActionType action, GuiDefinitions.Callback callback = null, object parameter = null, int flags = 0)
		{
			setIcon(icon);
			string mapping = KeyBindingManager.getInstance().getBinding(action).getCurrentMapping().getDescription();
			mTooltip = tooltip;

			// When the binding description is empty, the tooltip gets no key suffix.
			if(mapping.Length > 0)
			{
				mTooltip = mTooltip + " (" + Util.buildHighlighted(mapping) + ")";
			}

			mCallback = callback;
			mParameter = parameter;
			ShortcutManager.getInstance().addShortcut(action, new GuiDefinitions.Callback(onShortcut), false);
			mFlags = flags;
			mAlternativeRequiredModuleType = null;
			setModuleRequirements(parameter);
		}

		/// <summary>
		/// Derives the unlock condition from the callback parameter. A parameter that is not a
		/// ModuleType, or a module type the challenge exempts from requirements, leaves the item
		/// with no requirement.
		/// </summary>
		private void setModuleRequirements(object parameter)
		{
			// Required module as a prerequisite to unlock this menu item.
			ModuleType moduleType = parameter as ModuleType;
			mRequiredModuleType = null;
			mAlternativeRequiredModuleType = null;

			if(moduleType != null)
			{
				if(ChallengeManager.getInstance().isModuleWitoutRequirements(moduleType))
				{
					return;
				}

				if(moduleType != null)
				{
					// The module type itself becomes the alternative. Once a module of this type
					// is built, the item is unlocked even when the required type is not built.
					mAlternativeRequiredModuleType = moduleType;
					mRequiredModuleType = moduleType.getRequiredModuleType();
				}
			}
		}

		/// <summary>
		/// Callback to be passed to keyboard shortcuts, which will trigger the
		/// menu item callback when invoked.
		/// </summary>
		/// <param name="parameter">Shortcut callback parameter which is ignored</param>
		public void onShortcut(object parameter)
		{
			if(areRequirementsMet() && isEnabled())
			{
				invokeCallback();
			}
		}

		/// <summary>
		/// Changes the enabled state for this menu item.
		/// When an item is disabled, it will receive no events and be inactive.
		/// </summary>
		/// <param name="enabled">New enabled state</param>
		public void setEnabled(bool enabled)
		{
			mEnabled = enabled;
		}

		/// <summary>
		/// Tests wether all the conditions to invoke the callback
		/// are met. Currently only the required module availability
		/// is reviewed.
		/// </summary>
		/// <returns>True if all conditions to activate this item are met</returns>
		public bool areRequirementsMet()
		{
			// With no required module, the alternative is never consulted and the item is always
			// unlocked.
			if(mRequiredModuleType != null)
			{
				if(mAlternativeRequiredModuleType != null &&
					Module.isModuleTypeBuilt(mAlternativeRequiredModuleType))
				{
					return true;
				}

				return Module.isModuleTypeBuilt(mRequiredModuleType);
			}

			return true;
		}

		/// <summary>
		/// Changes the required module type declaration for this element.
		/// </summary>
		/// <param name="requiredModuleType">The module type that must be built to unlock this element</param>
		/// <param name="alternativeRequiredModuleType">Alternative module type that shall be enough to unlock this element</param>
		public void setRequiredModuleType(ModuleType requiredModuleType, ModuleType alternativeRequiredModuleType = null)
		{
			mRequiredModuleType = requiredModuleType;
			mAlternativeRequiredModuleType = alternativeRequiredModuleType;
		}

		/// <summary>
		/// Returns wether this element is enabled and ready for activation.
		/// </summary>
		/// <returns>The enabled state</returns>
		public bool isEnabled()
		{
			return mEnabled;
		}

		/// <summary>
		/// Returns the current texture icon for this menu item.
		/// </summary>
		/// <returns>The icon texture</returns>
		public Texture2D getIcon()
		{
			return mIcon;
		}

		/// <summary>
		/// Returns the tooltip to be displayed when the player hovers the mouse
		/// on top of this menu item.
		/// </summary>
		/// <returns>The current tooltip</returns>
		public string getTooltip()
		{
			return mTooltip;
		}

		public void setTooltip(string tooltip)
		{
			mTooltip = tooltip;
		}

		/// <summary>
		/// Emits the registered callback for this menu item with the
		/// parameter passed at construction time.
		/// </summary>
		public void invokeCallback()
		{
			// The callback must be set; the shortcut constructors default it to null.
			mCallback(mParameter);
		}

		/// <summary>
		/// Changes the menu item texture.
		/// </summary>
		/// <param name="icon">New icon to be used from now on</param>
		public void setIcon(Texture2D icon)
		{
			// The icon must not be null, since its width is read below.
			mIcon = icon;

			// Icons narrower than the icon size are rescaled to it.
			int size = GuiStyles.getIconSize();

			// Only the width is tested, and the rescaled icon is square. Wider icons are kept as
			// they are.
			if(mIcon.width < size)
			{
				mIcon = Util.createRescaled(mIcon, size, size);
			}
		}

		/// <summary>
		/// Checks wether this menu item has a given flag.
		/// </summary>
		/// <param name="flag">The flag to be found</param>
		/// <returns>True if the flag is present, false otherwise</returns>
		public bool hasFlag(int flag)
		{
			return (mFlags & flag) != 0;
		}

		public void setHighlighted(bool highlighted)
		{
			// Highlighting also enables the item, while clearing the highlight leaves the enabled
			// state untouched.
			if(highlighted)
			{
				mEnabled = true;
			}

			mHighlighted = highlighted;
		}

		public bool isHighlighted()
		{
			return mHighlighted;
		}

		public ModuleType getRequiredModuleType()
		{
			return mRequiredModuleType;
		}

		/// <summary>
		/// This and getComponentType return null when the parameter is null or of another type.
		/// </summary>
		public ModuleType getModuleType()
		{
			return mParameter as ModuleType;
		}

		public ComponentType getComponentType()
		{
			return mParameter as ComponentType;
		}

		public object getParameter()
		{
			return mParameter;
		}

		private bool mHighlighted = false;
		private int mFlags;
		private object mParameter;
		private ModuleType mRequiredModuleType;
		private ModuleType mAlternativeRequiredModuleType;
		private Texture2D mIcon;
		private string mTooltip;
		private GuiDefinitions.Callback mCallback;
		private bool mEnabled = true;
	}
}
