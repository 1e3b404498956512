/*
 * Lists one row for each resource type that has the FlagManufacturable flag, plus one row for
 * bots. Each row has a selector from 0 to 100 in steps of 5, built on a limit value taken from the
 * ManufactureLimits singleton. The selectors get no change callback, so the window itself never
 * reacts to edits.
 */
namespace Planetbase
{
    using UnityEngine;

    // Window that shows limits on how much can be manufactured.
    public class GuiManufactureLimitsWindow : GuiWindow
    {
        private const int ValuesPerRow = 2;
        private const int AmountSelectorStep = 5;
        private const int FlagManufacturable = 64;

        public GuiManufactureLimitsWindow() : base(new GuiLabelItem(StringList.get("manufacture_limits"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>().getIcon()))
        {
            mHelpId = "manufacture_limits";

            foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
            {
                // Resource types without FlagManufacturable in their flags get no row.
                if (resourceType.hasFlag(FlagManufacturable))
                {
                    string tooltip = StringList.get("tooltip_manufacture_limit", resourceType.getNamePlural());
                    // The RefInt comes from ManufactureLimits, so the selector works on the stored
                    // limit for this resource.
                    RefInt limit = Singleton<ManufactureLimits>.getInstance().getResourceLimit(resourceType);
                    GuiRowItem rowItem = new GuiRowItem(ValuesPerRow);
                    rowItem.addChild(new GuiLabelItem(resourceType.getNamePlural(), resourceType.getIcon(), tooltip));
                    GuiAmountSelector selector = new GuiAmountSelector(0, 100, AmountSelectorStep, limit, null, 14);
                    selector.setTooltip(tooltip);
                    rowItem.addChild(selector);
                    mRootItem.addChild(rowItem);
                }
            }

            {
                // The bot row is built separately from the bot limit, with the "bots" string used
                // for both its label and its tooltip.
                string tooltip = StringList.get("tooltip_manufacture_limit", StringList.get("bots"));
                RefInt limit = Singleton<ManufactureLimits>.getInstance().getBotLimit();
                GuiRowItem rowItem = new GuiRowItem(ValuesPerRow);
                rowItem.addChild(new GuiLabelItem(StringList.get("bots"), ResourceList.StaticIcons.Bot, tooltip));
                GuiAmountSelector selector = new GuiAmountSelector(0, 100, AmountSelectorStep, limit, null, 14);
                selector.setTooltip(tooltip);
                rowItem.addChild(selector);
                mRootItem.addChild(rowItem);
            }
        }

        public override float getWidth()
        {
            return 0.5f * Screen.height;
        }
    };
}
