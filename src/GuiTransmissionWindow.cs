/*
 * Builds the visitor transmission dialog from a VisitorEvent: a title with the visitor's icon, the
 * description, a two-column row of needs and rewards, a footer, and a confirm item that calls
 * okCallback with the given parameter. Condition and reward icons sit in nested rows attached as
 * children of their labels. The window is wider than the base default.
 */
using UnityEngine;

namespace Planetbase
{
    public class GuiTransmissionWindow : GuiWindow
    {
        public GuiTransmissionWindow(VisitorEvent visitorEvent, GuiDefinitions.Callback okCallback, object parameter = null)
            : base(new GuiLabelItem(StringList.get("transmission"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeRadioAntenna>().getIcon()))
        {
            VisitorEventType visitorEventType = visitorEvent.getVisitorEventType();

            GuiLabelItem visitorTitle = new GuiLabelItem(StringList.get("visitor_event_title"), visitorEventType.getHumanIcon());
            visitorTitle.setFontSize(FontSize.Large);
            visitorTitle.setHeight(GuiStyles.getIconSize());
            mRootItem.addChild(visitorTitle);

            GuiScrollTextItem description = new GuiScrollTextItem(visitorEvent.getDescription());
            // setHeight replaces the scroll item's eight-times default with 1.5 icon sizes.
            description.setHeight(GuiStyles.getIconSize() * 1.5f);
            mRootItem.addChild(description);

            GuiRowItem bottomRow = new GuiRowItem(2);
            mRootItem.addChild(bottomRow);

            GuiLabelItem conditionsItem = new GuiLabelItem(StringList.get("visitor_event_needs"));
            bottomRow.addChild(conditionsItem);

            Texture2D[] conditionIcons = visitorEventType.getConditionIcons();
            // With no condition icons, the needs label gets no icon row.
            if (conditionIcons != null)
            {
                GuiRowItem conditionIconRow = new GuiRowItem(12);

                for (int i = 0; i < conditionIcons.Length; ++i)
                {
                    // Empty text, so each entry in the 12-column row shows only its icon.
                    conditionIconRow.addChild(new GuiLabelItem("", conditionIcons[i]));
                }

                conditionsItem.addChild(conditionIconRow);
            }

            GuiLabelItem rewardItem = new GuiLabelItem(StringList.get("visitor_event_reward"));
            bottomRow.addChild(rewardItem);

            GuiRowItem rewardIconRow = new GuiRowItem(3);

            int prestigeReward = visitorEventType.getPrestigeReward();
            // Each reward is added only when positive, so the three-column row may hold zero, one
            // or two entries. The tooltip is the localized label, then ": " and the amount.
            if (prestigeReward > 0)
            {
                rewardIconRow.addChild(new GuiLabelItem(prestigeReward.ToString(), ResourceList.getInstance().Icons.Prestige, StringList.get("prestige") + ": " + prestigeReward));
            }

            int coinsReward = visitorEventType.getCoinsReward();
            if (coinsReward > 0)
            {
                rewardIconRow.addChild(new GuiLabelItem(coinsReward.ToString(), ResourceTypeList.CoinsInstance.getIcon(), StringList.get("coins") + ": " + coinsReward));
            }

            rewardItem.addChild(rewardIconRow);

            mRootItem.addChild(new GuiWindowSpacing(1.0f));
            mRootItem.addChild(new GuiWindowSpacing(1.0f));

            GuiScrollTextItem footer = new GuiScrollTextItem(StringList.get("visitor_event_footer"));
            footer.setHeight(GuiStyles.getIconSize() * 1.0f);
            visitorTitle.setHeight(GuiStyles.getIconSize());
            mRootItem.addChild(footer);

            // Flags of 0, so none of the confirm item's flags apply.
            GuiConfirmItem itemYes = new GuiConfirmItem(okCallback, parameter, 0);
            itemYes.setHeight(GuiStyles.getIconSizeMedium());
            mRootItem.addChild(itemYes);
        }

        public override float getWidth()
        {
            // 60% of screen height instead of the base 40%, e.g. 648 pixels at 1080.
            return Screen.height * 0.6f;
        }
    }
}
