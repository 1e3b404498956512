/*
 * Builds the charts window: three rows of checkbox labels above a chart that is fed by the stats
 * collector. The first row has one label per resource type, the second covers characters and
 * colonist specializations, and the third covers grid figures. Each checkbox is bound to a RefBool
 * in a static dictionary keyed by statistic name. The same dictionary is handed to the chart item,
 * so ticking a box picks what the chart draws, and the choices persist when the window is closed
 * and reopened. Shift-clicking a box also unticks all the others.
 */
namespace Planetbase
{
    using System.Collections.Generic;

    using UnityEngine;

    public class GuiChartsWindow : GuiWindow
    {
        /// <summary>
        /// Column capacity given to each of the three rows.
        /// </summary>
        private const int MaxColumns = 16;

        /// <summary>
        /// Static, so tick states are shared by every instance of this window; the keys are the
        /// statName values passed to addStat.
        /// </summary>
        private static Dictionary<string, RefBool> mShowObjects = new Dictionary<string, RefBool>();

        public GuiChartsWindow() : base(StringList.get("charts"),ResourceList.StaticIcons.Charts)
        {
            mHelpId = "charts";

            GuiRowItem rowItem0 = new GuiRowItem(MaxColumns);
            GuiRowItem rowItem1 = new GuiRowItem(MaxColumns);
            GuiRowItem rowItem2 = new GuiRowItem(MaxColumns);
            mRootItem.addChild(rowItem0);
            mRootItem.addChild(rowItem1);
            mRootItem.addChild(rowItem2);
            mRootItem.setHeight(GuiStyles.getIconSizeMedium());
            ResourceList resourceList = ResourceList.getInstance();



            // Resource entries are keyed by the class name of the resource type, not its display
            // name.
            foreach (ResourceType resourceType in TypeList<ResourceType, ResourceTypeList>.get())
            {
                addStat(resourceType.getName(), resourceType.getIcon(), resourceType.GetType().Name,rowItem0);
            }
            
            addStat(StringList.get("colonist"), resourceList.Icons.Male, typeof(Colonist).Name,rowItem1);
            addStat(StringList.get("visitor"), resourceList.Icons.Visitor, typeof(Guest).Name, rowItem1);
            addStat(StringList.get("bot"), resourceList.Icons.Bot, typeof(Bot).Name, rowItem1);


            foreach (Specialization specialization in TypeList<Specialization, SpecializationList>.get())
            {
                // Visitor and intruder specializations get no box of their own; the row already
                // has a visitor entry keyed by the Guest class name.
                if (specialization != SpecializationList.VisitorInstance && specialization != SpecializationList.IntruderInstance)
                {
                    addStat(specialization.getName(Human.Gender.Unknown), specialization.getIcon(), specialization.GetType().Name,rowItem1);
                }
            }
            // Grid figures use fixed string keys; the two storage entries borrow the icons of the
            // power collector and water tank module types.
            addStat(StringList.get("power_storage"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypePowerCollector>().getIcon(), "PowerStorage",rowItem2);
            addStat(StringList.get("water_storage"), TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeWaterTank>().getIcon(), "WaterStorage",rowItem2);
            addStat(StringList.get("power_balance"), resourceList.Icons.PowerGeneration, "PowerBalance",rowItem2);
            addStat(StringList.get("water_balance"), resourceList.Icons.WaterGeneration, "WaterBalance",rowItem2);
            addStat(StringList.get("oxygen_balance"), resourceList.Icons.OxygenGeneration, "OxygenBalance",rowItem2);

            // graph
            mRootItem.addChild(new GuiWindowSpacing(1));
            // The chart gets the collected data together with the same visibility dictionary the
            // checkboxes write to.
            mRootItem.addChild(new GuiChartItem(Singleton<StatsCollector>.getInstance().getData(), mShowObjects));
        }

        public override float getWidth()
        {
            return 0.85f * Screen.height;
        }

        private void addStat(string name, Texture2D icon, string statName, GuiWindowItem parentItem)
        {
            GuiLabelItem labelItem = new GuiLabelItem(string.Empty, icon, name);
            // A key is added only the first time it is seen, so later windows reuse the existing
            // RefBool and keep its tick state.
            if (!mShowObjects.ContainsKey(statName))
            {
                RefBool showBool = new RefBool(false);
                // On first creation only the vegetables entry starts ticked, so the chart shows
                // one series by default.
                if (statName == typeof(Vegetables).Name)
                {
                    showBool.set(true);
                }
                mShowObjects.Add(statName,showBool);
            }

            // The RefBool is both the checkbox value and the callback parameter, so onClick
            // receives the very object that was toggled.
            labelItem.addCheckbox(mShowObjects[statName], onClick, mShowObjects[statName]);
            parentItem.addChild(labelItem);
        }
        public void onClick(object parameter)
        {
            // A plain click only toggles its own box; with either shift key held, every other box
            // is unticked as well.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                clearItems(parameter);
            }
        }
        public void clearItems(object excludeditem)
        {
            // Compares by reference: the excluded RefBool keeps whatever state its checkbox gave
            // it, and every other entry is set false.
            foreach (var item in mShowObjects.Values)
            {
                if (item != excludeditem)
                {
                    item.set(false);
                }
            }
        }
    };

}
