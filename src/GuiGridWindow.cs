/*
 * Shows power, water and oxygen figures for the largest grid, with buttons that disable non-vital
 * structures or enable all structures on it. The constructor builds the button row, the indicator
 * items and three sections, then calls update once so the values show immediately. Each later
 * update re-reads Grid.getLargest and swaps fresh indicators into the items. The water and oxygen
 * indicators are created inside the power block and only added to their sections afterwards, so
 * that block has to run before those sections are filled.
 */
namespace Planetbase
{
    using UnityEngine;

    // Shows power and water grid information.
    public class GuiGridWindow : GuiWindow
    {
        /// <summary>
        /// Kept as fields so update can replace the indicators shown in each item.
        /// </summary>
        private GuiIndicatorItem mPowerGridIndicator;
        private GuiIndicatorItem mPowerGridStorageIndicator;
        private GuiIndicatorItem mWaterGridIndicator;
        private GuiIndicatorItem mWaterGridStorageIndicator;
        private GuiIndicatorItem mOxygenBalanceIndicator;

        public GuiGridWindow() : base(new GuiLabelItem(StringList.get("grids"), ResourceList.StaticIcons.Stats))
        {
            mHelpId = "grids_panel";
            ResourceList resourceList = ResourceList.getInstance();

            // Just show the power and water grid information for the largest grid.
            Grid grid = Grid.getLargest();
            // With no grid, a new Grid is created so the indicators and button callbacks still
            // have a grid object to use.
            if (grid == null)
            {
                grid = new Grid();
            }

            float iconSize = GuiStyles.getIconSizeMedium();
            GuiSectionItem powerSection = new GuiSectionItem(StringList.get("power"));
            {
                GuiRowItem rowItem = new GuiRowItem(3);
                GuiLabelItem disableItem = new GuiLabelItem(StringList.get("disable"), resourceList.Icons.Disable, StringList.get("tooltip_disable_non_vital_structures"));
                GuiLabelItem enableItem = new GuiLabelItem(StringList.get("enable"), resourceList.Icons.Enable, StringList.get("tooltip_enable_all_Structures"));
                // The grid is passed as the callback parameter, so both buttons act on the grid
                // chosen here even if another grid becomes the largest later.
                disableItem.addCallback(onDisable, grid);
                disableItem.setHeight(iconSize);
                disableItem.setSoundDefinition(SoundList.getInstance().GridDisable);
                enableItem.addCallback(onEnable, grid);
                enableItem.setHeight(iconSize);
                enableItem.setSoundDefinition(SoundList.getInstance().GridEnable);

                // Spacers on either side of the two buttons centre them in the row.
                rowItem.addChild(new GuiWindowSpacing(1));
                rowItem.addChild(disableItem);
                rowItem.addChild(enableItem);
                rowItem.addChild(new GuiWindowSpacing(1));
                rowItem.setHeight(iconSize);
                mRootItem.addChild(rowItem);

                mPowerGridIndicator = new GuiIndicatorItem(grid.getPowerGridIndicator());
                mPowerGridStorageIndicator = new GuiIndicatorItem(grid.getPowerStorageIndicator());
                mWaterGridIndicator = new GuiIndicatorItem(grid.getWaterGridIndicator());
                mWaterGridStorageIndicator = new GuiIndicatorItem(grid.getWaterStorageIndicator());

                mPowerGridIndicator.setHeight(iconSize);
                mPowerGridStorageIndicator.setHeight(iconSize);
                mWaterGridIndicator.setHeight(iconSize);
                mWaterGridStorageIndicator.setHeight(iconSize);

                // The oxygen indicator has no grid source; update sets its value and max directly.
                mOxygenBalanceIndicator = new GuiIndicatorItem(new Indicator("oxygen_balance", ResourceList.StaticIcons.Oxygen, IndicatorType.OxygenBalance));
                mOxygenBalanceIndicator.setHeight(iconSize);

                mRootItem.addChild(powerSection);
                powerSection.addChild(mPowerGridIndicator);
                powerSection.addChild(mPowerGridStorageIndicator);
            }

            GuiSectionItem waterSection = new GuiSectionItem(StringList.get("water"));
            mRootItem.addChild(waterSection);
            waterSection.addChild(mWaterGridIndicator);
            waterSection.addChild(mWaterGridStorageIndicator);

            GuiSectionItem oxygenSection = new GuiSectionItem(StringList.get("oxygen"));
            mRootItem.addChild(oxygenSection);
            oxygenSection.addChild(mOxygenBalanceIndicator);
            // Fills the indicators right away instead of waiting for the first refresh.
            update();
        }

        public override void update()
        {
            base.update();

            Grid grid = Grid.getLargest();
            // When no grid exists, every indicator keeps its last values, including the oxygen
            // figures.
            if (grid != null)
            {
                mPowerGridIndicator.setIndicator(grid.getPowerGridIndicator());
                mPowerGridStorageIndicator.setIndicator(grid.getPowerStorageIndicator());
                mWaterGridIndicator.setIndicator(grid.getWaterGridIndicator());
                mWaterGridStorageIndicator.setIndicator(grid.getWaterStorageIndicator());

                // Oxygen is shown as the number of humans against the overall oxygen generation.
                int humans = Character.getHumanCount();
                int oxygen = Module.getOverallOxygenGeneration();
                // Value is the human count and max is the overall oxygen generation; for example,
                // 12 humans with a generation of 15 give value 12 and max 15.
                mOxygenBalanceIndicator.getIndicator().setValue(humans);
                mOxygenBalanceIndicator.getIndicator().setMax(oxygen);
            }
        }

        // Callback to disable all deactivatable constructions.
        //
        // Parameters:
        //  parameter: Pointer to the grid to disable the constructions for.
        private void onDisable(object parameter)
        {
            ((Grid)parameter).disableAllNolVitalConstructions();
        }

        // Callback to enable all constructions of a grid.
        //
        // Parameters:
        //  parameter: Pointer to the grid to enable the constructions for.
        private void onEnable(object parameter)
        {
            ((Grid)parameter).enableAllConstructions();
        }

        /// <summary>
        /// Width follows screen height, here 70 percent of it.
        /// </summary>
        public override float getWidth()
        {
            return 0.7f * Screen.height;
        }
    };
}
