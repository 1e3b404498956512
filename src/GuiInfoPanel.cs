/*
 * Defines the data behind the side panel shown for a selected object. DescriptionItem pairs an
 * icon, text, tooltip and optional Selectable, and keeps six shared static instances for common
 * flags. GuiInfoPanel takes one Selectable and stores its icon, name, subtitle, indicators,
 * container, description items and help entry at construction. Type checks then fill extra fields:
 * pending construction costs for a Buildable, needed products for a MerchantShip, and consumption,
 * production, operator specialization and alternative flags for a ConstructionComponent. Apart
 * from the description, which is read on each call, every getter returns what was captured when
 * the panel was built.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// Description items are things like 'Surveyed', 'Unoperated', 'High Durability', 'High Priority', etc.
	public class DescriptionItem
	{
		/// <summary>
		/// The six shared items are created by initStrings. Each has empty text, so only its icon
		/// and localized tooltip carry meaning.
		/// </summary>
		public static DescriptionItem HighDurability;
		public static DescriptionItem HighPriority;
		public static DescriptionItem Relaxing;
		public static DescriptionItem Surveyed;
		public static DescriptionItem Unoperated;
		public static DescriptionItem Armed;

		private Selectable mSelectable;
		private Texture2D mIcon;
		private string mText;
		private string mTooltip;

		/// <summary>
		/// Runs initStrings before any static item is first used, so the six fields are never read
		/// before they are set.
		/// </summary>
		static DescriptionItem()
		{
			initStrings();
		}

		public DescriptionItem(string text = null, Texture2D icon = null, string tooltip = null, Selectable selectable = null)
		{
			mIcon = icon;
			mText = text;
			mTooltip = tooltip;
			mSelectable = selectable;
		}

		/// <summary>
		/// Same as the other constructor, but it loads the icon from a resource path through
		/// ResourceUtil.loadIconColor.
		/// </summary>
		public DescriptionItem(string text, string iconPath, string tooltip = null, Selectable selectable = null)
		{
			mIcon = ResourceUtil.loadIconColor(iconPath);
			mText = text;
			mTooltip = tooltip;
			mSelectable = selectable;
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}

		public string getText()
		{
			return mText;
		}

		public string getTooltip()
		{
			return mTooltip;
		}

		public void setText(string text)
		{
			mText = text;
		}

		public void setTooltip(string tooltip)
		{
			mTooltip = tooltip;
		}

		public void setIcon(Texture2D icon)
		{
			mIcon = icon;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}

		/// <summary>
		/// Calling this again replaces all six static items with new instances. Code that kept the
		/// old references keeps the old tooltips.
		/// </summary>
		public static void initStrings()
		{
			HighDurability	= new DescriptionItem(string.Empty, ResourceList.StaticIcons.Durable,	StringList.get("tooltip_high_durability"));
			HighPriority	= new DescriptionItem(string.Empty, ResourceList.StaticIcons.PriorityUp,StringList.get("tooltip_high_priority"));
			Relaxing		= new DescriptionItem(string.Empty, ResourceList.StaticIcons.Morale,	StringList.get("tooltip_increases_morale"));
			Surveyed		= new DescriptionItem(string.Empty, ResourceList.StaticIcons.Surveyed,	StringList.get("tooltip_surveyed"));
			Unoperated		= new DescriptionItem(string.Empty, ResourceList.StaticIcons.Unoperated,StringList.get("tooltip_unoperated"));
			// Unlike the others, this icon comes from the Gun resource type, so the resource type
			// list must be usable when this runs.
			Armed			= new DescriptionItem(string.Empty, TypeList<ResourceType, ResourceTypeList>.find<Gun>().getIcon(), StringList.get("tooltip_armed"));
		}
	}

	// Window on the side of the screen to shows info when you select something interactable.
	public class GuiInfoPanel
	{
		private Selectable mSelectable;
		private Texture2D mIcon;
		private string mTitle;
		private string mSubtitle;
		private ICollection<Indicator> mIndicators;
		private ResourceContainer mResourceContiner;
		private IEnumerable<DescriptionItem> mDescriptionItems;
		private HelpItem mHelpItem;
		private ResourceAmounts mPendingResources;
		private ProductAmounts mPendingProducts;
		private bool mAlternativeConsumption;
		private bool mAlternativeProduction;
		private Specialization mOperatorSpecialization;
		private List<ResourceType> mResourceConsumption;
		private List<ProductionItem> mProduction;

		/// <summary>
		/// Captures the selectable's state once. Fields for the other kinds of selectable stay null
		/// or false when the type checks below fail.
		/// </summary>
		public GuiInfoPanel(Selectable selectable)
		{
			mSelectable = selectable;
			mIcon = selectable.getIcon();
			mTitle = selectable.getName();
			mSubtitle = selectable.getSubtitle();
			mIndicators = selectable.getIndicators();
			mResourceContiner = selectable.getResourceContainer();
			mDescriptionItems = selectable.getDescriptionItems();
			mHelpItem = Singleton<HelpManager>.getInstance().findItem(selectable.getHelpId());

			Buildable buildable = selectable as Buildable;
			if (buildable != null)
				mPendingResources = buildable.getPendingConstructionCosts();

			MerchantShip merchantShip = selectable as MerchantShip;
			if (merchantShip != null)
				mPendingProducts = merchantShip.getNeededProducts();

			ConstructionComponent component = selectable as ConstructionComponent;
			if (component != null)
			{
				ComponentType componentType = component.getComponentType();
				// Component type flags: ComponentType.FlagAlternativeConsumption marks alternative consumption and ComponentType.FlagAlternativeProduction marks
				// alternative production.
				mAlternativeConsumption = componentType.hasFlag(ComponentType.FlagAlternativeConsumption);
				mAlternativeProduction = componentType.hasFlag(ComponentType.FlagAlternativeProduction);
				mResourceConsumption = componentType.getResourceConsumption();
				mOperatorSpecialization = componentType.getOperatorSpecialization();
				mProduction = componentType.getProduction();
			}
		}

		/// <summary>
		/// Anchors the panel to the right edge, with its bottom a margin above the baseline. With
		/// iconSizeSmall 32, iconMargin 8 and iconSize 48, the height is 32*11+12=364 and the width
		/// is 48*6+12=300. x is Screen.width-308 and y is baseline-372.
		/// </summary>
		public Rect getRect(float baseline)
		{
			float iconSize = GuiStyles.getIconSize();
			float iconMargin = GuiStyles.getIconMargin();
			float iconSizeSmall = GuiStyles.getIconSizeSmall();
			Rect rect = new Rect();
			rect.height	= iconSizeSmall * 11.0f + iconMargin * 1.5f;
			rect.width	= iconSize * 6.0f + iconMargin * 1.5f;
			rect.x		= Screen.width - rect.width - iconMargin;
			rect.y		= baseline - rect.height - iconMargin;
			return rect;
		}

		public Texture2D getIcon()
		{
			return mIcon;
		}

		public string getTitle()
		{
			return mTitle;
		}

		public string getSubtitle()
		{
			return mSubtitle;
		}

		public string getDescription()
		{
			// Queried live rather than captured, so the text can change while the panel stays
			// open.
			return mSelectable.getDescription();
		}

		public ICollection<Indicator> getIndicators()
		{
			return mIndicators;
		}

		public ResourceContainer getResourceContainer()
		{
			return mResourceContiner;
		}

		public IEnumerable<DescriptionItem> getDescriptionItems()
		{
			return mDescriptionItems;
		}

		public ResourceAmounts getPendingResources()
		{
			return mPendingResources;
		}

		public ProductAmounts getPendingProducts()
		{
			return mPendingProducts;
		}

		public List<ResourceType> getResourceConsumption()
		{
			return mResourceConsumption;
		}

		public List<ProductionItem> getProduction()
		{
			return mProduction;
		}

		public Selectable getSelectable()
		{
			return mSelectable;
		}

		public ConstructionComponent getComponent()
		{
			// Null unless the selectable is a ConstructionComponent.
			return mSelectable as ConstructionComponent;
		}

		public Specialization getOperatorSpecialization()
		{
			return mOperatorSpecialization;
		}

		public bool needsProductionDiagram()
		{
			ConstructionComponent component = getComponent();
			// Needs a built component that has a production list, a consumption list, or both.
			// Unbuilt components and non-components give false.
			return component != null && component.isBuilt() && (mProduction != null || mResourceConsumption != null);
		}

		public bool isAlternativeProduction()
		{
			return mAlternativeProduction;
		}

		public bool isAlternativeConsumption()
		{
			return mAlternativeConsumption;
		}

		public HelpItem getHelpItem()
		{
			return mHelpItem;
		}

		/// <summary>
		/// Returns Invalid for anything that is not a module, and for modules that are not yet
		/// built.
		/// </summary>
		public ModuleType.Panel getRelatedPanel()
		{
			Module module = mSelectable as Module;
			if (module != null && module.isBuilt())
				return module.getModuleType().getRelatedPanel();

			return ModuleType.Panel.Invalid;
		}
	}
}
