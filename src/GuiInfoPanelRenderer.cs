/*
 * Draws the info panel for the current selection with Unity's immediate-mode GUI, so it has to run
 * inside an OnGUI pass. render() draws the box, title, subtitle and icon, then stacks optional
 * sections from top to bottom by advancing one running y value, currentRow: production diagram,
 * resource slots, indicators, pending products, production selector, description items and text.
 * The top-right buttons are placed right to left by moving currentCol left. Clicks go back to the
 * caller through the callbacks passed in, except the production selector, which writes the chosen
 * index straight into the panel's ConstructionComponent. All boxes, buttons and icons go through
 * the GuiRenderer given at construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// GUI information panel renderer.
	/// Information panels are unified user interface widgets used to represent
	/// any kind of information in the game: structures, characters, and product
	/// images.
	///
	/// This class doesn't include menus, which are handled by GuiRenderer,
	/// but rather renders information for the current selection.
	/// </summary>
	public class GuiInfoPanelRenderer
	{
		/// <summary>
		/// Number of slot icons per row in renderSlots. It is a float, so the modulo test there
		/// runs in float arithmetic: slot 14 gives 14 % 15 == 14, which ends the first row.
		/// </summary>
		public const float ResourceRows = 15;

		/// <summary>
		/// The renderer is kept for every later call and supplies the label styles as well as the
		/// drawing helpers.
		/// </summary>
		public GuiInfoPanelRenderer(GuiRenderer guiRenderer)
		{
			mGuiRenderer = guiRenderer;
		}

		/// <summary>
		/// Lays out the whole panel in a single pass and returns false on every path. Each callback
		/// fires only in the frame in which its button reports a click.
		/// </summary>
		public bool render(GuiInfoPanel panel, GuiDefinitions.Callback helpCallback, GuiDefinitions.Callback closeCameraCallback, GuiDefinitions.Callback panelCallback, float baseline)
		{
			float iconSize = GuiStyles.getIconSize();
			float iconMargin = GuiStyles.getIconMargin();

			// Styles used to render text
			GUIStyle headerStyle = new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Normal));
			// Both styles are copies, so shrinking the header font below changes only this call's
			// style and not the shared one.
			GUIStyle descriptionStyle = new GUIStyle(mGuiRenderer.getLabelStyle(FontSize.Normal, FontStyle.Bold, TextAnchor.UpperLeft, FontType.Normal));

			// Panel size
			Rect infoRect = panel.getRect(baseline);

			// Related panel (Invalid if there is no related panel to use)
			ModuleType.Panel relatedPanel = panel.getRelatedPanel();

			mGuiRenderer.renderBigBox(infoRect, false, false);
			float textRow0x = infoRect.x + iconMargin;
			float textRow1x = infoRect.x + iconMargin * 1.5f + iconSize;
			// Width left for the title after the icon column on the left and the help button on
			// the right. Each extra button removes another half icon. With iconSize 64, margin 8
			// and width 400 this gives 400 - 160 + 4 = 244, or 180 when both extra buttons are
			// shown.
			float textWidth = infoRect.width - iconSize * 2.5f + iconMargin * 0.5f;
			if(panel.getSelectable().isCloseCameraAvailable())
			{
				textWidth -= iconSize * 0.5f;
			}

			if(relatedPanel != ModuleType.Panel.Invalid)
			{
				textWidth -= iconSize * 0.5f;
			}

			GUIContent titleContent = new GUIContent(panel.getTitle());

			// If the panel title is too wide, reduce font size to fit
			if(headerStyle.CalcSize(titleContent).x > textWidth)
			{
				// Integer arithmetic shrinks the font once by a tenth, so 20 becomes 18. A title
				// still wider after that is drawn at the reduced size anyway.
				headerStyle.fontSize = headerStyle.fontSize * 9 / 10;
			}

			GUI.Label(new Rect(textRow1x, infoRect.y + iconMargin,
				textWidth, iconSize), panel.getTitle(), headerStyle);
			GUI.Label(new Rect(textRow1x, infoRect.y + iconSize * 0.5f + iconMargin,
				textWidth, iconSize), panel.getSubtitle(), descriptionStyle);
			GUI.DrawTexture(new Rect(infoRect.x + iconMargin, infoRect.y + iconMargin,
				iconSize, iconSize), ResourceList.getInstance().Ui.IconBig);
			// The panel icon is drawn over the frame texture at the same rect, so the frame has to
			// come first.
			GUI.DrawTexture(new Rect(infoRect.x + iconMargin, infoRect.y + iconMargin, iconSize, iconSize), panel.getIcon());
			// First content row starts one icon plus two margins below the panel top, under the
			// header.
			float currentRow = infoRect.y + iconSize + iconMargin * 2;
			float iconSizeSmall = iconSize * 0.5f;
			float iconSpacing = iconSize * 0.5f;
			float rowSpacing = iconSpacing + iconMargin * 0.5f;
			// Right-most button slot, used by the help button. The other buttons step left from
			// here.
			float currentCol = infoRect.x + infoRect.width - iconSize * 0.5f - iconMargin * 1.0f;

			// Buttons at top right corner: Help button (and possible camera button)
			float commonSpacing = iconSize * 0.5f;
			HelpItem helpItem = panel.getHelpItem();

			if(helpItem != null)
			{
				Texture2D helpIcon = ResourceList.StaticIcons.Help;
				BasicSoundDefinition soundDefinition = SoundList.getInstance().ButtonClickInfo;

				if(mGuiRenderer.renderButton(new Rect(currentCol, infoRect.y + iconMargin, commonSpacing, commonSpacing), helpIcon, soundDefinition))
				{
					helpCallback(helpItem.getId());
				}
			}

			if(panel.getSelectable().isCloseCameraAvailable())
			{
				// Steps left even when there is no help item, so the help slot stays empty and the
				// camera button keeps a fixed position.
				currentCol -= commonSpacing + iconMargin * 0.2f;
				Texture2D cameraEnableIcon = ResourceList.StaticIcons.Camera;

				if(mGuiRenderer.renderButton(new Rect(currentCol, infoRect.y + iconMargin, commonSpacing, commonSpacing), cameraEnableIcon, null))
				{
					closeCameraCallback(panel.getSelectable());
				}
			}

			if(relatedPanel != ModuleType.Panel.Invalid)
			{
				currentCol -= commonSpacing + iconMargin * 0.2f;

				// getPanelContent only has content for the three panel types that onPanelCallback
				// also handles.
				if(mGuiRenderer.renderButton(new Rect(currentCol, infoRect.y + iconMargin, commonSpacing, commonSpacing),
					getPanelContent(relatedPanel), SoundList.getInstance().ButtonClickInfo))
				{
					onPanelCallback(panelCallback, relatedPanel);
				}
			}

			bool needsProductionDiagram = panel.needsProductionDiagram();

			// Production diagram
			if(needsProductionDiagram)
			{
				renderProductionDiagram(textRow0x, currentRow, iconSizeSmall, panel);
				currentRow += rowSpacing;
			}

			// Resource container
			ResourceContainer resourceContainer = panel.getResourceContainer();

			if(resourceContainer != null)
			{
				// A container of up to six slots fits beside the diagram. It goes on the diagram's
				// row (currentRow - rowSpacing) and does not advance currentRow.
				if(needsProductionDiagram && resourceContainer.getCapacity() <= 6)
				{
					// Both production diagram and resource container at the same time:
					// render the resource container at top right corner, starting at the right edge
					// of the panel.
					float resourceX = infoRect.x + infoRect.width - resourceContainer.getCapacity() * iconSize * 0.5f - iconMargin * 1.5f;
					// The x value is right-aligned: capacity 4 with iconSize 64 starts 128 + 1.5
					// margins left of the panel's right edge.
					renderSlots(resourceContainer.getResources(), resourceX, currentRow - rowSpacing, resourceContainer.getCapacity(), StringList.get("contains"));
				}
				else
				{
					// Resource container alone: it has more width available so render
					// them in a row starting at left edge.
					renderSlots(resourceContainer.getResources(), textRow0x, currentRow, resourceContainer.getCapacity(), StringList.get("contains"));
					currentRow += rowSpacing;
				}
			}

			// Indicators
			System.Collections.Generic.ICollection<Indicator> indicators = panel.getIndicators();
			float columnX = infoRect.x + iconMargin;
			float maxColumnHeight = 0;

			if(indicators != null)
			{
				float indicatorHeight = iconSize * 0.5f;

				foreach(Indicator indicator in indicators)
				{
					if(indicator != null && indicator.isValidValue())
					{
						// Horizontal indicators stack downward one per line. Vertical ones sit
						// side by side and advance columnX instead.
						if(indicator.getOrientation() == IndicatorOrientation.Horizontal)
						{
							Rect indicatorRect = new Rect(columnX, currentRow, infoRect.width - iconMargin * 2.5f, indicatorHeight);
							mGuiRenderer.renderIndicator(indicatorRect, indicator, descriptionStyle);
							currentRow += indicatorHeight + iconMargin * 0.5f;
						}
						else
						{
							// The width from the count is replaced on the next line by a fixed 0.7
							// icon, so each vertical bar is the same width whatever the count.
							Rect indicatorRect = new Rect(columnX, currentRow, infoRect.width / indicators.Count, infoRect.height * 0.5f);
							indicatorRect.width = iconSize * 0.7f;
							mGuiRenderer.renderIndicatorVertical(indicatorRect, indicator, descriptionStyle);
							columnX += indicatorRect.width + iconMargin;
							// Holds the last vertical bar's height. It is added to currentRow
							// once, after the loop, so the whole row of bars takes one height.
							maxColumnHeight = indicatorRect.height + iconMargin * 0.5f;
						}
					}
				}
			}

			currentRow += maxColumnHeight;

			// Pending products (to be produced by a selected factory for example)
			ResourceAmounts pendingResources = panel.getPendingResources();

			// With no pending resources, the pending product list is wrapped into a
			// ResourceAmounts so one code path draws both.
			if(pendingResources == null && panel.getPendingProducts() != null)
			{
				pendingResources = new ResourceAmounts(panel.getPendingProducts());
			}

			if((pendingResources != null) && (pendingResources.getCount() > 0))
			{
				currentRow += iconMargin;
				mGuiRenderer.renderResourceAmounts(pendingResources, textRow0x, currentRow, 4);
				currentRow += rowSpacing * 2.5f;
			}

			// This calls getPendingResources again, so a panel whose pending list came from
			// getPendingProducts can still show the selector.
			if(panel.isAlternativeProduction() && panel.getPendingResources() == null)
			{
				// Alternative production selector
				List<ProductionItem> production = panel.getProduction();

				// The selector is only useful with at least two alternatives.
				if(production != null && production.Count > 1)
				{
					currentRow += iconMargin * 0.5f;
					renderProductionSelection(textRow0x, currentRow, production, panel.getComponent());
					currentRow += iconSize + iconMargin;
				}
			}

			// Description items
			float descriptionX = 0;
			float columnHeight = 0;

			// Descriptions
			IEnumerable<DescriptionItem> descriptionItems = panel.getDescriptionItems();

			if(descriptionItems != null)
			{
				float columnWidth = iconSize * 0.5f;
				int descriptionCount = 0;

				foreach(DescriptionItem item in descriptionItems)
				{
					// Items run left to right, each placed after the previous one's returned width
					// plus a margin. Any item at all makes the row half an icon tall.
					float width = mGuiRenderer.renderDescriptionItem(infoRect.x + iconMargin + descriptionX, currentRow, item);
					descriptionX += width + iconMargin;
					columnHeight = columnWidth;
					descriptionCount++;
				}
			}

			currentRow += columnHeight;

			// Text description
			currentRow += iconMargin * 0.5f;

			if(Singleton<DebugManager>.getInstance().showExtraDescriptionInfo())
			{
				// With extra debug info the description text is shifted 450 pixels up.
				currentRow -= 450;
			}

			GUI.Label(new Rect(textRow0x, currentRow, infoRect.width - iconSize * 0.5f, infoRect.height * 0.7f), panel.getDescription(), descriptionStyle);

			return false;
		}

		/// <summary>
		/// Draws a left-to-right chain: consumed resources, a transform arrow, optionally the
		/// operator specialization followed by another arrow, then the output. x moves by one size
		/// per element.
		/// </summary>
		private void renderProductionDiagram(float x, float y, float size, GuiInfoPanel panel)
		{
			List<ResourceType> resourceConsumption = panel.getResourceConsumption();
			List<ProductionItem> production = panel.getProduction();
			Specialization operatorSpecialization = panel.getOperatorSpecialization();

			float iconColumnWidth = size;
			float iconRowHeight = size;

			// Resources consumed by this structure
			if(resourceConsumption != null)
			{
				mGuiRenderer.renderResourceConsumption(resourceConsumption, x, y, StringList.get("consumes"), panel.isAlternativeConsumption());
				x += resourceConsumption.Count * iconColumnWidth;

				if(panel.isAlternativeConsumption())
				{
					// Alternative consumption adds half a column between inputs: three inputs add
					// (3 - 1) * 0.5 = 1 extra column.
					x += (resourceConsumption.Count - 1.0f) * iconColumnWidth * 0.5f;
				}
			}

			// Connecting transforms
			if(resourceConsumption != null || production != null)
			{
				// The first arrow appears with inputs or when there is no operator. The operator
				// branch draws its own arrow after the operator icon.
				if(resourceConsumption != null || operatorSpecialization == null)
				{
					// Transform union if this product has requirements
					GUI.DrawTexture(new Rect(x, y, iconColumnWidth, iconRowHeight), ResourceList.getInstance().TextureTransform);
					x += iconColumnWidth;
				}

				if(operatorSpecialization != null)
				{
					// Factory operator specialization
					string text = StringList.get("tooltip_operator") + " " + operatorSpecialization.getName(Human.Gender.Unknown);
					mGuiRenderer.renderIcon(x, y, GuiStyles.getIconSizeSmall(), operatorSpecialization.getIcon(), text);
					x += iconColumnWidth;

					// Transform union in case there are products
					GUI.DrawTexture(new Rect(x, y, iconColumnWidth, iconRowHeight), ResourceList.getInstance().TextureTransform);
					x += iconColumnWidth;
				}
			}

			// Production output
			if(panel.isAlternativeProduction())
			{
				// Alternative production items: render as an small icon
				ProductionItem currentProductionItem = production[panel.getComponent().getProducedItemIndex()];
				// Indexes the production list with the component's current choice, so production
				// must be non-null and the index within it.
				mGuiRenderer.renderIcon(x, y, GuiStyles.getIconSizeSmall(), currentProductionItem.getIcon(), currentProductionItem.getName());
			}
			else
			{
				// Constant production items, render as a set of icons
				mGuiRenderer.renderItemProduction(production, x, y, StringList.get("produces"));
			}
		}

		private void renderSlots(List<Resource> resources, float x, float y, int totalSlots, string hint)
		{
			// More than ten slots shrink the icons to 4/5 in integer math: 40 becomes 32.
			int iconSizeSmall = totalSlots > 10 ? GuiStyles.getIconSizeSmall() * 4 / 5 : GuiStyles.getIconSizeSmall();
			int resourceCount = (resources != null) ? resources.Count : 0;
			int currentRow = 0;
			int currentIcon = 0;

			// Every slot up to totalSlots is drawn on the slot texture. Slots past the resource
			// count get no icon and no text, and the hint is only added to non-empty text.
			for(int slotIndex = 0; slotIndex < totalSlots; ++slotIndex)
			{
				Resource resource = (slotIndex < resourceCount) ? resources[slotIndex] : null;
				Texture2D resourceIcon = (slotIndex < resourceCount) ? resources[slotIndex].getIcon() : null;
				string helpText = (slotIndex < resourceCount) ? resources[slotIndex].getName() : string.Empty;

				if(resource != null && resource.getSubtype() != ResourceSubtype.None)
				{
					helpText = helpText + " (" + resources[slotIndex].getSubtitle() + ")";
				}

				if(hint != null && helpText.Length > 0)
				{
					helpText = hint + ": " + helpText;
				}

				mGuiRenderer.renderIcon(x + currentIcon * iconSizeSmall, y + currentRow * iconSizeSmall, iconSizeSmall, resourceIcon, helpText, ResourceList.getInstance().TextureSlot);
				currentIcon += 1;

				// After 15 icons the row wraps. The loop stops after ten full rows, so at most 150
				// slots are drawn.
				if(slotIndex % ResourceRows == ResourceRows - 1)
				{
					currentIcon = 0;
					currentRow += 1;

					if(currentRow >= 10)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Draws one big button per alternative, 1.5 icons apart. GUI.enabled is set per item, so a
		/// bot type not yet unlocked by tech shows as disabled.
		/// </summary>
		private void renderProductionSelection(float x, float y, List<ProductionItem> production, ConstructionComponent component)
		{
			int index = 0;
			float iconSize = GuiStyles.getIconSize();

			foreach(ProductionItem item in production)
			{
				bool isButtonEnabled = true;

				// Check if this item is limited by tech tree
				if(item.getBotType() != null)
				{
					isButtonEnabled = TechManager.getInstance().isBotSpecializationEnabled(item.getBotType());
				}

				GUI.enabled = isButtonEnabled;
				string text = item.getName();

				if(!isButtonEnabled)
				{
					text = text + " (" + StringList.get("tech_required") + ")";
				}

				if(mGuiRenderer.renderBigButton(new Rect(x, y, iconSize, iconSize), mGuiRenderer.getContent(null, item.getIcon(), text), FontSize.Huge))
				{
					// Stores the choice, consumes the event so it isn't handled again this frame,
					// and stops drawing. The skipped GUI.enabled reset is not needed here, because
					// only an enabled button reports a click.
					component.setProducedItemIndex(index);
					Event.current.Use();
					break;
				}
				else if(component.getProducedItemIndex() == index)
				{
					// The current choice gets a highlight drawn over its button.
					GUI.DrawTexture(new Rect(x, y, iconSize, iconSize), ResourceList.getInstance().Ui.ButtonBigHighlight);
				}

				x += iconSize * 1.5f;
				index += 1;
				GUI.enabled = true;
			}
		}

		private void onPanelCallback(GuiDefinitions.Callback panelCallback, ModuleType.Panel panel)
		{
			// Each known panel opens a new window through the caller's callback. Other values do
			// nothing.
			switch(panel)
			{
			case ModuleType.Panel.LandingPermissions:
				panelCallback(new GuiLandingPermissions());
				break;

			case ModuleType.Panel.SecurityControls:
				panelCallback(new GuiSecurityWindow());
				break;

			case ModuleType.Panel.ManufacturingLimits:
				panelCallback(new GuiManufactureLimitsWindow());
				break;
			}
		}

		/// <summary>
		/// Builds the button content for a related panel. It returns null for values that have no
		/// button.
		/// </summary>
		private GUIContent getPanelContent(ModuleType.Panel panel)
		{
			switch(panel)
			{
			case ModuleType.Panel.LandingPermissions:
				return newContent(ResourceList.StaticIcons.LandingPermissions, StringList.get("landing_permissions"), ActionType.PanelLandingPermissions);

			case ModuleType.Panel.SecurityControls:
				return newContent(ResourceList.StaticIcons.Security, StringList.get("security_controls"), ActionType.PanelSecurityControls);

			case ModuleType.Panel.ManufacturingLimits:
				return newContent(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>().getIcon(), StringList.get("manufacture_limits"), ActionType.PanelManufacturingLimits);
			}

			return null;
		}

		private GUIContent newContent(Texture2D icon, string text, ActionType action)
		{
			// The key currently bound to the action is looked up on every call and appended to the
			// tooltip in highlighted form.
			string key = Singleton<KeyBindingManager>.getInstance().getBinding(action).getCurrentMapping().getDescription();
			return new GUIContent(null, icon, text + " (" + Util.buildHighlighted(key) + ")");
		}

		private GuiRenderer mGuiRenderer;
	}
}
