/*
 * Builds and switches the in-game bottom menus. init creates a fixed tree of menus (main, base
 * management, build, interior, exterior, speed) plus an empty action menu and an empty edit menu,
 * and records every menu in mMenus. Item callbacks and the public set* methods move a single
 * pointer, mCurrentMenu, which getCurrentMenu hands to the caller. The action and edit menus are
 * rebuilt from the current Selection each time they open. In tutorial mode, the contents of
 * mHighlightedObjects decide which items stay enabled, and updateTutorialHighlight reapplies this
 * after each change. init must run before the other methods, since it creates the menus and items
 * they use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Planetbase
{
	public class GuiMenuSystem
	{
		private GameStateGame mGameStateGame;
		/// <summary>
		/// The menu now shown. It is null when setMenuNone runs, or when setActionMenu finds that
		/// the selection offers no actions.
		/// </summary>
		private GuiMenu mCurrentMenu;
		private GuiMenu mMenuMain;
		private GuiMenu mMenuBaseManagement;
		private GuiMenu mMenuBuild;
		private GuiMenu mMenuBuildInterior;
		private GuiMenu mMenuBuildExterior;
		private GuiMenu mMenuAction;
		private GuiMenu mMenuEdit;
		private GuiMenu mMenuSpeed;
		private GuiMenuItem mItemRecycle;
		private GuiMenuItem mItemLock;
		private GuiMenuItem mItemEnable;
		private GuiMenuItem mItemPriority;
		private GuiMenuItem mItemEdit;
		private GuiMenuItem mItemGameMenu;
		private GuiMenuItem mItemSpeed;
		private GuiMenuItem mItemHelp;
		private GuiMenuItem mItemSpeedFaster;
		private GuiMenuItem mItemSpeedSlower;
		private GuiMenuItem mItemQuicksave;
		private GuiMenuItem mItemBuild;
		private GuiMenuItem mItemBuildExterior;
		private GuiMenuItem mItemBuildInterior;
		private GuiMenuItem mItemRenderTops;
		/// <summary>
		/// Every menu created through addMenu, walked by updateTutorialHighlight. init clears it
		/// first so that a second init does not keep the old menus.
		/// </summary>
		private List<GuiMenu> mMenus = new List<GuiMenu>();
		/// <summary>
		/// Holds either menu items or item parameters such as a ModuleType, ComponentType or Ship.
		/// updateTutorialHighlight matches an item when the set contains the item itself or its
		/// parameter. The set only grows until clearTutorialHighlight empties it.
		/// </summary>
		private HashSet<System.Object> mHighlightedObjects = new HashSet<System.Object>();
		/// <summary>
		/// Gates all highlight processing: while false, updateTutorialHighlight and
		/// clearTutorialHighlight do nothing.
		/// </summary>
		private bool mTutorialMode;
		public void init(GameStateGame gameStateGame)
		{
			this.mMenus.Clear();
			this.mGameStateGame = gameStateGame;
			ResourceList resourceList = ResourceList.getInstance();
			// The main menu gets int.MaxValue as its column count, where every other menu gets 5.
			this.mMenuMain = this.addMenu(string.Empty, 2147483647, 0);
			this.mItemBuild = new GuiMenuItem(resourceList.Icons.Build, StringList.get("build"), new GuiDefinitions.Callback(this.onButtonBuild), GuiMenuItem.FlagMenuSwitch);
			this.mMenuMain.addItem(this.mItemBuild);
			this.mMenuMain.addItem(new GuiMenuItem(resourceList.Icons.BaseManagement, StringList.get("menu_base_management"), new GuiDefinitions.Callback(this.onButtonBaseManagement), GuiMenuItem.FlagMenuSwitch));
			this.mItemSpeed = new GuiMenuItem(resourceList.Icons.Speed, StringList.get("menu_speed"), new GuiDefinitions.Callback(this.onButtonSpeed), GuiMenuItem.FlagMenuSwitch);
			this.mMenuMain.addItem(this.mItemSpeed);
			this.mItemRenderTops = new GuiMenuItem(resourceList.Icons.RenderTopsOn, StringList.get("tooltip_render_tops"), ActionType.ToggleShowTops, new GuiDefinitions.Callback(this.onButtonRenderTops), null, 0);
			this.mMenuMain.addItem(this.mItemRenderTops);
			// Quicksave and the game menu are given KeyCode.F9 and KeyCode.F10. Quicksave starts
			// disabled during the tutorial, and setSetSaveGameAllowed can change that later.
			this.mItemQuicksave = new GuiMenuItem(resourceList.Icons.Quicksave, StringList.get("quicksave"), KeyCode.F9, new GuiDefinitions.Callback(this.mGameStateGame.onQuickSave), null, 0);
			this.mItemQuicksave.setEnabled(!this.mGameStateGame.inTutorial());
			this.mMenuMain.addItem(this.mItemQuicksave);
			this.mItemGameMenu = new GuiMenuItem(resourceList.Icons.Menu, StringList.get("game_menu"), KeyCode.F10, new GuiDefinitions.Callback(this.mGameStateGame.onGameMenu), null, 0);
			this.mMenuMain.addItem(this.mItemGameMenu);
			this.mItemHelp = new GuiMenuItem(resourceList.Icons.Help, StringList.get("help"), ActionType.PanelHelp, new GuiDefinitions.Callback(this.mGameStateGame.onHelp), null, GuiMenuItem.FlagInfo);
			this.mMenuMain.addItem(this.mItemHelp);
			this.mMenuBaseManagement = this.addMenu(StringList.get("menu_base_management"), 5, 0);
			this.mMenuBaseManagement.addItem(new GuiMenuItem(resourceList.Icons.Stats, StringList.get("stats"), ActionType.PanelStats, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiStatsWindow>), null, GuiMenuItem.FlagInfo));
			this.mMenuBaseManagement.addItem(new GuiMenuItem(resourceList.Icons.Charts, StringList.get("charts"), ActionType.PanelCharts, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiChartsWindow>), null, GuiMenuItem.FlagInfo));
			this.mMenuBaseManagement.addItem(new GuiMenuItem(resourceList.Icons.Grids, StringList.get("grid"), ActionType.PanelGrids, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiGridWindow>), null, GuiMenuItem.FlagInfo));
			GuiMenuItem landingPermissionsItem = new GuiMenuItem(resourceList.Icons.LandingPermissions, StringList.get("landing_permissions"), ActionType.PanelLandingPermissions, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiLandingPermissions>), null, GuiMenuItem.FlagInfo);
			// Landing permissions is tied to both the landing pad and starport module types.
			// Security and manufacture limits are each tied to one module type, with null as the
			// second.
			landingPermissionsItem.setRequiredModuleType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLandingPad>(), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeStarport>());
			this.mMenuBaseManagement.addItem(landingPermissionsItem);
			GuiMenuItem securityItem = new GuiMenuItem(resourceList.Icons.Security, StringList.get("security_controls"), ActionType.PanelSecurityControls, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiSecurityWindow>), null, GuiMenuItem.FlagInfo);
			securityItem.setRequiredModuleType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeControlCenter>(), null);
			this.mMenuBaseManagement.addItem(securityItem);
			GuiMenuItem manufactureLimitsItem = new GuiMenuItem(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>().getIcon(), StringList.get("manufacture_limits"), ActionType.PanelManufacturingLimits, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiManufactureLimitsWindow>), null, GuiMenuItem.FlagInfo);
			manufactureLimitsItem.setRequiredModuleType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>(), null);
			this.mMenuBaseManagement.addItem(manufactureLimitsItem);
			this.mMenuBaseManagement.addItem(new GuiMenuItem(resourceList.Icons.Tech, StringList.get("techs"), ActionType.PanelTechs, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiTechsWindow>), null, GuiMenuItem.FlagInfo));
			GuiMenuItem milestonesItem = new GuiMenuItem(resourceList.Icons.Milestone, StringList.get("milestones"), ActionType.PanelMilestones, new GuiDefinitions.Callback(this.mGameStateGame.toggleWindow<GuiMilestonesWindow>), null, GuiMenuItem.FlagInfo);
			this.mMenuBaseManagement.addItem(milestonesItem);
			// Milestones stay disabled whenever a challenge is enabled.
			milestonesItem.setEnabled(!Singleton<ChallengeManager>.getInstance().isChallengeEnabled());
			this.mMenuBaseManagement.addBackItem(new GuiDefinitions.Callback(this.onButtonMainMenu));
			this.mMenuBuild = this.addMenu(StringList.get("build"), 5, 0);
			this.mItemBuildInterior = new GuiMenuItem(resourceList.Icons.BuildInterior, StringList.get("build_interior"), ActionType.MenuBuildInterior, new GuiDefinitions.Callback(this.onButtonBuildInterior), 1, 0);
			this.mItemBuildExterior = new GuiMenuItem(resourceList.Icons.BuildExterior, StringList.get("build_exterior"), ActionType.MenuBuildExterior, new GuiDefinitions.Callback(this.onButtonBuildExterior), 1, 0);
			this.mMenuBuild.addItem(this.mItemBuildInterior);
			this.mMenuBuild.addItem(this.mItemBuildExterior);
			this.mMenuBuild.addBackItem(new GuiDefinitions.Callback(this.onButtonMainMenu));
			this.mMenuSpeed = this.addMenu(StringList.get("menu_speed"), 5, 0);
			this.mItemSpeedFaster = new GuiMenuItem(resourceList.Icons.Faster, StringList.get("menu_faster"), ActionType.GameSpeedFaster, new GuiDefinitions.Callback(this.mGameStateGame.onButtonFaster), null, 0);
			this.mItemSpeedSlower = new GuiMenuItem(resourceList.Icons.Slower, StringList.get("menu_slower"), ActionType.GameSpeedSlower, new GuiDefinitions.Callback(this.mGameStateGame.onButtonSlower), null, 0);
			this.mMenuSpeed.addItem(this.mItemSpeedSlower);
			this.mMenuSpeed.addItem(this.mItemSpeedFaster);
			this.mMenuSpeed.addBackItem(new GuiDefinitions.Callback(this.onButtonMainMenu));
			this.mMenuBuildInterior = this.addMenu(StringList.get("build_interior"), 5, 0);
			// Adds one build item for each non-exterior module type, in the order TypeList returns
			// them. The module type is the item parameter: onButtonBuildModule receives it, and
			// highlightModuleType matches against it.
			foreach (ModuleType moduleType in TypeList<ModuleType, ModuleTypeList>.get())
			{
				if (!moduleType.isExterior())
				{
					GuiMenuItem moduleItem = new GuiMenuItem(moduleType.getIcon(), "(Build)" + moduleType.GetType().Name, new GuiDefinitions.Callback(this.mGameStateGame.onButtonBuildModule), moduleType, 0);
					this.mMenuBuildInterior.addItem(moduleItem);
					// Modules disabled by the challenge are still listed, but they are disabled
					// and carry an explanatory tooltip.
					if (Singleton<ChallengeManager>.getInstance().isModuleDisabled(moduleType))
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("challenge_disabled_element"));
					}
				}
			}
			// Back from a module list returns to the build menu, not to the main menu.
			this.mMenuBuildInterior.addBackItem(new GuiDefinitions.Callback(this.onButtonBuild));
			this.mMenuBuildExterior = this.addMenu(StringList.get("build_exterior"), 5, 0);
			foreach (ModuleType moduleType in TypeList<ModuleType, ModuleTypeList>.get())
			{
				if (moduleType.isExterior())
				{
					GuiMenuItem moduleItem = new GuiMenuItem(moduleType.getIcon(), "(Build)" + moduleType.GetType().Name, new GuiDefinitions.Callback(this.mGameStateGame.onButtonBuildModule), moduleType, 0);
					// Each exterior module is checked against the current planet: wind needs an
					// atmosphere, the anti-meteor laser needs meteor risk, disaster detectors need
					// predictable disasters, and lightning rods need thunderstorm risk. The checks
					// run in sequence, so when several apply the last tooltip wins, and the
					// challenge check comes last of all.
					if (moduleType.hasFlag(ModuleType.FlagNeedsWind) && PlanetManager.getCurrentPlanet().getAtmosphereDensity() == Planet.Quantity.None)
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("tooltip_no_atmosphere"));
					}
					if (moduleType.hasFlag(ModuleType.FlagAntiMeteorLaser) && PlanetManager.getCurrentPlanet().getMeteorRisk() == Planet.Quantity.None)
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("tooltip_no_meteors"));
					}
					if (moduleType.hasFlag(ModuleType.FlagDisasterDetector) && !PlanetManager.getCurrentPlanet().anyPredictableDisasters())
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("tooltip_no_predictable_disasters"));
					}
					if (moduleType.hasFlag(ModuleType.FlagLightningRod) && PlanetManager.getCurrentPlanet().getThunderstormRisk() == Planet.Quantity.None)
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("tooltip_no_thunderstorms"));
					}
					if (Singleton<ChallengeManager>.getInstance().isModuleDisabled(moduleType))
					{
						moduleItem.setEnabled(false);
						moduleItem.setTooltip(StringList.get("challenge_disabled_element"));
					}
					this.mMenuBuildExterior.addItem(moduleItem);
				}
			}
			this.mMenuBuildExterior.addBackItem(new GuiDefinitions.Callback(this.onButtonBuild));
			// The action and edit menus start empty; setActionMenu and setEditMenu fill them.
			this.mMenuAction = this.addMenu(StringList.get("action"), 5, 0);
			this.mMenuEdit = this.addMenu(StringList.get("edit"), 5, 0);
			this.mCurrentMenu = this.mMenuMain;
			// Applies any tutorial highlight to the newly built items, then sets the Build item's
			// state from the current module count.
			this.updateTutorialHighlight();
			this.updateBuidItem();
		}
		/// <summary>
		/// Registers each new menu in mMenus so that tutorial highlighting reaches its items.
		/// </summary>
		private GuiMenu addMenu(string name, int columns = 5, int flags = 0)
		{
			GuiMenu guiMenu = new GuiMenu(name, columns, flags);
			this.mMenus.Add(guiMenu);
			return guiMenu;
		}
		private void onButtonBuild(System.Object parameter)
		{
			this.mCurrentMenu = this.mMenuBuild;
		}
		/// <summary>
		/// True only for the six fixed menus built in init. It is false for the action menu, the
		/// edit menu, or no menu.
		/// </summary>
		private bool isMainMenuTree()
		{
			return this.mCurrentMenu == this.mMenuBuild || this.mCurrentMenu == this.mMenuMain || this.mCurrentMenu == this.mMenuBuildExterior || this.mCurrentMenu == this.mMenuBuildInterior || this.mCurrentMenu == this.mMenuBaseManagement || this.mCurrentMenu == this.mMenuSpeed;
		}
		private void onButtonBuildInterior(System.Object parameter)
		{
			// Opens the interior list only when there are fewer than 500 modules and a fixed menu
			// is shown. With 500 modules, or with the edit menu shown, the click leaves
			// mCurrentMenu unchanged.
			if (Module.getModuleCount() < 500 && this.isMainMenuTree())
			{
				this.mCurrentMenu = this.mMenuBuildInterior;
			}
		}
		private void onButtonBuildExterior(System.Object parameter)
		{
			if (Module.getModuleCount() < 500 && this.isMainMenuTree())
			{
				this.mCurrentMenu = this.mMenuBuildExterior;
			}
		}
		private void onButtonMainMenu(System.Object parameter)
		{
			this.mCurrentMenu = this.mMenuMain;
		}
		/// <summary>
		/// Rebuilds the action menu from Selection in this order: recycle, edit, enable or disable,
		/// lock or unlock, priority. Each item is added only when Selection says it applies.
		/// Recycle follows its own out flag, while edit, enable and lock are disabled with a "can't
		/// edit" tooltip when isActionMenuEnabled is false.
		/// </summary>
		public void setActionMenu()
		{
			this.mMenuAction.clear();
			bool recycleEnabled;
			// The return value decides whether the recycle item appears, and the out value decides
			// whether it is enabled.
			if (Selection.isDeleteable(out recycleEnabled))
			{
				this.mItemRecycle = new GuiMenuItem(ResourceList.StaticIcons.Recycle, StringList.get("tooltip_recycle"), ActionType.Recycle, new GuiDefinitions.Callback(this.mGameStateGame.onButtonRecycle), Selection.getSelected(), 0);
				// Each rebuild with a deletable selection registers Backspace as a shortcut to
				// this recycle item's onShortcut.
				Singleton<ShortcutManager>.getInstance().addShortcut(KeyCode.Backspace, new GuiDefinitions.Callback(this.mItemRecycle.onShortcut), false);
				this.mItemRecycle.setEnabled(recycleEnabled);
				// A disabled recycle item explains itself only for a Construction; for anything
				// else its tooltip is cleared.
				if (!recycleEnabled)
				{
					if (Selection.getSelected() is Construction)
					{
						this.mItemRecycle.setTooltip(StringList.get("tooltip_cant_recycle"));
					}
					else
					{
						this.mItemRecycle.setTooltip(null);
					}
				}
				this.mMenuAction.addItem(this.mItemRecycle);
			}
			bool actionMenuEnabled = Selection.isActionMenuEnabled();
			if (Selection.isEditable())
			{
				this.mItemEdit = new GuiMenuItem(ResourceList.StaticIcons.Edit, StringList.get("tooltip_edit"), new GuiDefinitions.Callback(this.mGameStateGame.onButtonEdit), Selection.getSelected(), 0);
				this.mItemEdit.setEnabled(actionMenuEnabled);
				if (!actionMenuEnabled)
				{
					this.mItemEdit.setTooltip(StringList.get("tooltip_cant_edit"));
				}
				this.mMenuAction.addItem(this.mItemEdit);
			}
			bool offerEnable;
			// The out value picks between two items, both stored in mItemEnable: when offerEnable
			// is true the item enables the selection, otherwise it disables it.
			if (Selection.canBeDisabled(out offerEnable))
			{
				if (offerEnable)
				{
					this.mItemEnable = new GuiMenuItem(ResourceList.StaticIcons.Enable, StringList.get("tooltip_enable"), new GuiDefinitions.Callback(this.onButtonEnable), null, GuiMenuItem.FlagSilent);
				}
				else
				{
					this.mItemEnable = new GuiMenuItem(ResourceList.StaticIcons.Disable, StringList.get("tooltip_disable"), new GuiDefinitions.Callback(this.onButtonDisable), null, GuiMenuItem.FlagSilent);
				}
				this.mItemEnable.setEnabled(actionMenuEnabled);
				if (!actionMenuEnabled)
				{
					this.mItemEnable.setTooltip(StringList.get("tooltip_cant_edit"));
				}
				this.mMenuAction.addItem(this.mItemEnable);
			}
			bool offerLock;
			// Same pattern for locking: offerLock chooses between lock and unlock.
			if (Selection.canBeLocked(out offerLock))
			{
				GuiMenuItem lockItem;
				if (offerLock)
				{
					lockItem = new GuiMenuItem(ResourceList.StaticIcons.Lock, StringList.get("tooltip_lock"), new GuiDefinitions.Callback(this.onButtonLock), null, GuiMenuItem.FlagSilent);
				}
				else
				{
					lockItem = new GuiMenuItem(ResourceList.StaticIcons.Unlock, StringList.get("tooltip_unlock"), new GuiDefinitions.Callback(this.onButtonUnlock), null, GuiMenuItem.FlagSilent);
				}
				lockItem.setEnabled(actionMenuEnabled);
				if (!actionMenuEnabled)
				{
					lockItem.setTooltip(StringList.get("tooltip_cant_edit"));
				}
				this.mMenuAction.addItem(lockItem);
			}
			bool offerPriorityUp;
			// offerPriorityUp chooses between raising and lowering priority. Unlike the other
			// action items, this one is never disabled here.
			if (Selection.hasPriorityControls(out offerPriorityUp))
			{
				GuiMenuItem priorityItem;
				if (offerPriorityUp)
				{
					priorityItem = new GuiMenuItem(ResourceList.StaticIcons.PriorityUp, StringList.get("tooltip_priority_up"), new GuiDefinitions.Callback(this.onButtonPriorityUp), 0);
				}
				else
				{
					priorityItem = new GuiMenuItem(ResourceList.StaticIcons.PriorityDown, StringList.get("tooltip_priority_down"), new GuiDefinitions.Callback(this.onButtonPriorityDown), 0);
				}
				this.mMenuAction.addItem(priorityItem);
			}
			// When no item applies, no menu is shown at all rather than an empty action menu.
			if (this.mMenuAction.getItems().Count > 0)
			{
				this.mCurrentMenu = this.mMenuAction;
			}
			else
			{
				this.mCurrentMenu = null;
			}
			this.updateTutorialHighlight();
		}
		private void onButtonDisable(System.Object parameter)
		{
			Buildable selectedBuildable = Selection.getSelectedBuildable();
			if (selectedBuildable != null)
			{
				selectedBuildable.setEnabled(false);
				selectedBuildable.playSound(SoundList.getInstance().ConstructionDisable);
			}
			// Rebuilding after the change makes the toggle item flip to its opposite action, for
			// example disable becomes enable.
			this.setActionMenu();
		}
		private void onButtonEnable(System.Object parameter)
		{
			Buildable selectedBuildable = Selection.getSelectedBuildable();
			if (selectedBuildable != null)
			{
				selectedBuildable.setEnabled(true);
				selectedBuildable.playSound(SoundList.getInstance().ConstructionEnable);
			}
			this.setActionMenu();
		}
		private void onButtonLock(System.Object parameter)
		{
			Construction selectedConstruction = Selection.getSelectedConstruction();
			if (selectedConstruction != null)
			{
				selectedConstruction.setLocked(true);
				selectedConstruction.playSound(SoundList.getInstance().ConstructionLock);
			}
			this.setActionMenu();
		}
		private void onButtonPriorityUp(System.Object parameter)
		{
			Construction selectedConstruction = Selection.getSelectedConstruction();
			if (selectedConstruction != null)
			{
				selectedConstruction.setHighPriority(true);
			}
			// The priority handlers play no sound, unlike the enable and lock handlers.
			this.setActionMenu();
		}
		private void onButtonPriorityDown(System.Object parameter)
		{
			Construction selectedConstruction = Selection.getSelectedConstruction();
			if (selectedConstruction != null)
			{
				selectedConstruction.setHighPriority(false);
			}
			this.setActionMenu();
		}
		/// <summary>
		/// Builds one placement item for each component type the module allows at its size, then
		/// makes the edit menu current.
		/// </summary>
		public void setEditMenu(Module activeModule)
		{
			this.mMenuEdit.clear();
			Selectable selectable = activeModule;
			// If nothing is selected, the module being edited becomes the selection.
			if (Selection.getSelected() == null)
			{
				Selection.select(activeModule);
			}
			// The component list is built only for a non-null module with a module type; otherwise
			// the edit menu holds just its back item.
			if (selectable is Module)
			{
				Module module = (Module)selectable;
				ModuleType moduleType = module.getModuleType();
				if (moduleType != null)
				{
					// Component types depend on the size index, so different sizes of the same
					// module type can list different components.
					ComponentType[] componentTypes = moduleType.getComponentTypes(activeModule.getSizeIndex());
					if (componentTypes != null)
					{
						ComponentType[] array = componentTypes;
						for (int i = 0; i < array.Length; i++)
						{
							ComponentType componentType = array[i];
							GuiMenuItem guiMenuItem = new GuiMenuItem(componentType.getIcon(), "(Build)" + componentType.GetType().Name, new GuiDefinitions.Callback(this.mGameStateGame.onButtonPlaceComponent), componentType, 0);
							Tech requiredTech = componentType.getRequiredTech();
							// Three checks can disable a component: a required tech not yet
							// acquired (the tooltip names the tech), a challenge restriction, or a
							// disaster detector on a planet with no predictable disasters. A later
							// matching check replaces the earlier tooltip.
							if (requiredTech != null && !Singleton<TechManager>.getInstance().isAcquired(requiredTech))
							{
								guiMenuItem.setEnabled(false);
								guiMenuItem.setTooltip(StringList.get("tooltip_requires_tech", requiredTech.getName()));
							}
							if (Singleton<ChallengeManager>.getInstance().isComponentDisabled(componentType))
							{
								guiMenuItem.setEnabled(false);
								guiMenuItem.setTooltip(StringList.get("challenge_disabled_element"));
							}
							if (componentType.hasFlag(ComponentType.FlagDisasterDetector) && !PlanetManager.getCurrentPlanet().anyPredictableDisasters())
							{
								guiMenuItem.setEnabled(false);
								guiMenuItem.setTooltip(StringList.get("tooltip_no_predictable_disasters"));
							}
							this.mMenuEdit.addItem(guiMenuItem);
						}
					}
				}
			}
			// Back cancels the edit through the game state rather than returning to another menu.
			this.mMenuEdit.addBackItem(new GuiDefinitions.Callback(this.mGameStateGame.onButtonCancelEdit));
			this.mCurrentMenu = this.mMenuEdit;
			this.updateTutorialHighlight();
		}
		private void onButtonBaseManagement(System.Object parameter)
		{
			this.mCurrentMenu = this.mMenuBaseManagement;
		}
		private void onButtonSpeed(System.Object parameter)
		{
			this.mCurrentMenu = this.mMenuSpeed;
		}
		private void onButtonRenderTops(System.Object parameter)
		{
			this.mGameStateGame.onButtonRenderTops(parameter);
			// The icon is chosen from shouldRenderTops after the toggle, so the icon matches the
			// resulting state.
			Texture2D icon = this.mGameStateGame.shouldRenderTops() ? ResourceList.StaticIcons.RenderTopsOn : ResourceList.StaticIcons.RenderTopsOff;
			this.mItemRenderTops.setIcon(icon);
		}
		private void onButtonUnlock(System.Object parameter)
		{
			Construction selectedConstruction = Selection.getSelectedConstruction();
			if (selectedConstruction != null)
			{
				selectedConstruction.setLocked(false);
				selectedConstruction.playSound(SoundList.getInstance().ConstructionUnlock);
			}
			this.setActionMenu();
		}
		public void setMainMenu()
		{
			this.mCurrentMenu = this.mMenuMain;
			// Refreshes the Build item, since the module count may have changed since init.
			this.updateBuidItem();
		}
		private void updateBuidItem()
		{
			int moduleCount = Module.getModuleCount();
			// For example, 499 modules leaves Build enabled with the "build" tooltip, while 500
			// disables it with "module_limit_reached".
			if (moduleCount < 500)
			{
				this.mItemBuild.setEnabled(true);
				this.mItemBuild.setTooltip(StringList.get("build"));
			}
			else
			{
				this.mItemBuild.setEnabled(false);
				this.mItemBuild.setTooltip(StringList.get("module_limit_reached"));
			}
		}
		public void setBuildMenu()
		{
			this.mCurrentMenu = this.mMenuBuild;
		}
		public void setMenuNone()
		{
			this.mCurrentMenu = null;
		}
		public GuiMenu getCurrentMenu()
		{
			return this.mCurrentMenu;
		}
		public void setSetSaveGameAllowed(bool saveGameAllowed)
		{
			// In tutorial mode, the next updateTutorialHighlight disables quicksave again unless
			// it is highlighted.
			this.mItemQuicksave.setEnabled(saveGameAllowed);
		}
		public void setTutorialMode(bool tutorialMode)
		{
			this.mTutorialMode = tutorialMode;
		}
		public void clearTutorialHighlight()
		{
			if (this.mTutorialMode)
			{
				// After clearing, reapplying leaves only back items and the fixed always-on items
				// enabled.
				this.mHighlightedObjects.Clear();
				this.updateTutorialHighlight();
			}
		}
		public void highlightFaster()
		{
			// Each highlight method adds to the set rather than replacing it, then reapplies it.
			// Here both the speed entry in the main menu and the faster item inside it are added,
			// so the whole path is lit.
			this.mHighlightedObjects.Add(this.mItemSpeed);
			this.mHighlightedObjects.Add(this.mItemSpeedFaster);
			this.updateTutorialHighlight();
		}
		public void highlightRenderTops()
		{
			this.mHighlightedObjects.Add(this.mItemRenderTops);
			// highlightRenderTops also adds the faster item.
			this.mHighlightedObjects.Add(this.mItemSpeedFaster);
			this.updateTutorialHighlight();
		}
		public void highlightRecycleColonyShip(Ship ship)
		{
			if (ship != null)
			{
				// The ship is matched against item parameters; the recycle item carries the
				// selected object as its parameter.
				this.mHighlightedObjects.Add(ship);
			}
			this.updateTutorialHighlight();
		}
		public void highlightModuleType(ModuleType moduleType)
		{
			if (moduleType != null)
			{
				// Adds the Build item, the module type (which matches that module's build item by
				// parameter), and the interior or exterior item. Together these light every step
				// from the main menu.
				this.mHighlightedObjects.Add(this.mItemBuild);
				this.mHighlightedObjects.Add(moduleType);
				if (moduleType.isExterior())
				{
					this.mHighlightedObjects.Add(this.mItemBuildExterior);
				}
				else
				{
					this.mHighlightedObjects.Add(this.mItemBuildInterior);
				}
			}
			this.updateTutorialHighlight();
		}
		public void highlightComponentType(ComponentType componentType)
		{
			if (componentType != null)
			{
				// The edit item's parameter is the selection it was built for in setActionMenu.
				// The edit item is highlighted only when that module's component list at its size
				// contains the type. The component type itself is always added so that its item in
				// the edit menu matches.
				Module module = this.mItemEdit.getParameter() as Module;
				if (module != null && System.Array.IndexOf<ComponentType>(module.getModuleType().getComponentTypes(module.getSizeIndex()), componentType) != -1)
				{
					this.mHighlightedObjects.Add(this.mItemEdit);
				}
				this.mHighlightedObjects.Add(componentType);
			}
			this.updateTutorialHighlight();
		}
		/// <summary>
		/// Walks every item in every menu. An item matching the set, by itself or by its parameter,
		/// is enabled and highlighted; a back item is enabled with its highlight untouched; every
		/// other item is disabled and unhighlighted. This overrides earlier setEnabled calls, so a
		/// highlighted item is enabled even if a challenge or planet check had disabled it.
		/// </summary>
		private void updateTutorialHighlight()
		{
			if (this.mTutorialMode)
			{
				for (int i = 0; i < this.mMenus.Count; i++)
				{
					GuiMenu guiMenu = this.mMenus[i];
					for (int j = 0; j < guiMenu.getItemCount(); j++)
					{
						GuiMenuItem item = guiMenu.getItem(j);
						if (this.mHighlightedObjects.Contains(item) || this.mHighlightedObjects.Contains(item.getParameter()))
						{
							item.setEnabled(true);
							item.setHighlighted(true);
						}
						else if (item == guiMenu.getBackItem())
						{
							item.setEnabled(true);
						}
						else
						{
							item.setEnabled(false);
							item.setHighlighted(false);
						}
					}
				}
				// These six items are re-enabled after the loop, so the game menu, help, render
				// tops and speed controls stay usable throughout the tutorial.
				this.mItemGameMenu.setEnabled(true);
				this.mItemHelp.setEnabled(true);
				this.mItemRenderTops.setEnabled(true);
				this.mItemSpeedFaster.setEnabled(true);
				this.mItemSpeedSlower.setEnabled(true);
				this.mItemSpeed.setEnabled(true);
			}
		}
	}
}
