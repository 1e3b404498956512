/*
 * Lets the player choose which ship types may land and what share of new colonists each
 * specialization should have. The checkboxes and selectors are built on values taken from the
 * landing ship manager's LandingPermissions. onToggle enables or disables the whole specialization
 * block according to the colonists checkbox. onChange keeps the desired percentages summing to 100
 * by adjusting the selectors that follow the changed one, and onReset restores the defaults and
 * reruns onChange. The three per-specialization lists are filled in the order of
 * SpecializationList.getColonistSpecializations, and onChange relies on that order to pair each
 * selector with its specialization.
 */
namespace Planetbase
{
    using System.Collections.Generic;

    using UnityEngine;

    // Window with options related to landings.
    public class GuiLandingPermissions : GuiWindow
    {
        /// <summary>
        /// Columns in each specialization row: name, desired selector and current share.
        /// </summary>
        private const int ValuesPerSpecialization = 3;
        private const int AmountSelectorStep = 5;
        /// <summary>
        /// Target for the sum of all desired percentages, and also the cap on any one of them.
        /// </summary>
        private const int MaxPercentagePerSpecialization = 100;

        // Member variables.
        private LandingPermissions mLandingPermissions;
        private GuiLabelItem mColonistsLabelItem;
        private GuiLabelItem mManualLabelItem;
        private GuiLabelItem mPercentagesLabelItem;
        private GuiLabelItem mDesiredItem;
        private GuiLabelItem mCurrentItem;
        private GuiLabelItem mResetItem;
        /// <summary>
        /// Parallel lists sharing one index: the label, the current-share label and the selector
        /// for each specialization.
        /// </summary>
        private List<GuiLabelItem> mSpecializationLabelItems = new List<GuiLabelItem>();
        private List<GuiLabelItem> mSpecializationCurrentItems = new List<GuiLabelItem>();
        private List<GuiAmountSelector> mSpecializationAmountSelectors = new List<GuiAmountSelector>();

        // Constructs this instance, filling out the menu options.
        public GuiLandingPermissions() : base(new GuiLabelItem(StringList.get("landing_permissions"), ResourceList.StaticIcons.LandingPermissions))
        {
            mHelpId = "landing_permissions";

            // Setup each item with required data here.
            LandingPermissions landingPermissions = Singleton<LandingShipManager>.getInstance().getLandingPermissions();
            mLandingPermissions = landingPermissions;
            GuiSectionItem typesSectionItem = new GuiSectionItem(StringList.get("ship_types"));
            mColonistsLabelItem = new GuiLabelItem(StringList.get("colonist"), ResourceList.StaticIcons.Male, StringList.get("tooltip_permission_colonists"));
            typesSectionItem.addChild(mColonistsLabelItem);
            // Only the colonists checkbox gets a callback, because it alone controls whether the
            // specialization rows are enabled.
            mColonistsLabelItem.addCheckbox(landingPermissions.getColonistRefBool(), onToggle, mColonistsLabelItem);
            GuiLabelItem merchantsLabelItem = new GuiLabelItem(StringList.get("merchant"), ResourceList.StaticIcons.Trade, StringList.get("tooltip_permission_merchants"));
            typesSectionItem.addChild(merchantsLabelItem);
            merchantsLabelItem.addCheckbox(landingPermissions.getMerchantRefBool(), null, null);
            GuiLabelItem visitorsLabelItem = new GuiLabelItem(StringList.get("visitor"), ResourceList.StaticIcons.Male, StringList.get("tooltip_permission_visitors"));
            typesSectionItem.addChild(visitorsLabelItem);
            visitorsLabelItem.addCheckbox(landingPermissions.getVisitorRefBool(), null, null);

            {
                ModuleType starportModuleType = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeStarport>();
                // Without a starport, the visitors box is unticked and disabled, and its tooltip
                // names the starport as the requirement.
                if (!Module.isModuleTypeBuilt(starportModuleType))
                {
                    visitorsLabelItem.setTicked(false);
                    visitorsLabelItem.setEnabled(false);
                    visitorsLabelItem.setTooltip(StringList.get("tooltip_permission_visitors") + " (" + StringList.get("tooltip_requires", starportModuleType.getName()) + ")");
                }
            }

            Challenge currentChallenge = Singleton<ChallengeManager>.getInstance().getCurrentChallenge();
            // Challenge modifiers disable the matching checkbox and explain why in its tooltip,
            // but leave its tick state unchanged.
            if (currentChallenge != null)
            {
                if (currentChallenge.hasGameplayModifier(GameplayModifierType.DisableColonistShips))
                {
                    mColonistsLabelItem.setEnabled(false);
                    mColonistsLabelItem.setTooltip(StringList.get("challenge_disabled_element"));
                }

                if (currentChallenge.hasGameplayModifier(GameplayModifierType.DisableTradingShips))
                {
                    merchantsLabelItem.setEnabled(false);
                    merchantsLabelItem.setTooltip(StringList.get("challenge_disabled_element"));
                }

                if (currentChallenge.hasGameplayModifier(GameplayModifierType.DisableVisitorShips))
                {
                    visitorsLabelItem.setEnabled(false);
                    visitorsLabelItem.setTooltip(StringList.get("challenge_disabled_element"));
                }
            }

            GuiSectionItem specializationsSectionItem = new GuiSectionItem(StringList.get("specializations"));
            mRootItem.addChild(typesSectionItem);
            mRootItem.addChild(specializationsSectionItem);

            {
                // Header row: an empty cell above the names, then the desired and current titles.
                GuiRowItem rowItem = new GuiRowItem(ValuesPerSpecialization);
                rowItem.addChild(new GuiLabelItem(string.Empty));
                mDesiredItem = new GuiLabelItem(StringList.get("desired"));
                rowItem.addChild(mDesiredItem);
                mCurrentItem = new GuiLabelItem(StringList.get("current"));
                rowItem.addChild(mCurrentItem);
                specializationsSectionItem.addChild(rowItem);

                int iconSize = GuiStyles.getIconSizeSmall();
                foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
                {
                    GuiRowItem specializationRowItem = new GuiRowItem(ValuesPerSpecialization);
                    specializationsSectionItem.addChild(specializationRowItem);
                    GuiLabelItem labelItem = new GuiLabelItem(specialization.getName(Human.Gender.Unknown), specialization.getIcon(), StringList.get("tooltip_specialization_percentages"));
                    labelItem.setHeight(iconSize);
                    specializationRowItem.addChild(labelItem);
                    mSpecializationLabelItems.Add(labelItem);
                    // Ranges from 0 to 100 in steps of 5 and is built on the permission's stored
                    // percentage object, the same object onChange reads with get().
                    GuiAmountSelector selector = new GuiAmountSelector(0, 100, AmountSelectorStep, landingPermissions.getSpecializationPercentage(specialization), onChange, GuiAmountSelector.FlagShowPercentages);
                    selector.setHeight(iconSize);
                    selector.setTooltip(StringList.get("tooltip_specialization_target", selector.getCurrent() + "%", specialization.getNamePlural()));
                    specializationRowItem.addChild(selector);
                    mSpecializationAmountSelectors.Add(selector);
                    // The current column shows the share and count of existing colonists with this
                    // specialization; for example, 2 of 8 colonists gives "25% (2)".
                    int currentPercentage = getSpecializationPercentage(specialization);
                    int currentCount = Character.getCountOfSpecialization(specialization);
                    GuiLabelItem currentLabelItem = new GuiLabelItem(currentPercentage + "% (" + currentCount + ")");
                    currentLabelItem.setHeight(iconSize);
                    currentLabelItem.setTooltip(StringList.get("tooltip_specialization_current", currentCount.ToString(), specialization.getNamePlural(), (currentPercentage + "%")));
                    specializationRowItem.addChild(currentLabelItem);
                    mSpecializationCurrentItems.Add(currentLabelItem);
                }

                GuiRowItem resetRowItem = new GuiRowItem(ValuesPerSpecialization);
                mResetItem = new GuiLabelItem(string.Empty, ResourceList.getInstance().Icons.Reload, StringList.get("tooltip_reset_defaults"));
                mResetItem.addCallback(onReset, null);
                resetRowItem.addChild(new GuiWindowSpacing(ValuesPerSpecialization - 2));
                resetRowItem.addChild(mResetItem);
                specializationsSectionItem.addChild(resetRowItem);
            }

            // Runs once after all the lists are filled, so the specialization rows start enabled
            // or disabled to match the colonists box.
            onToggle(null);
        }


        // Callback to reset the specialization percentages to defaults.
        // Parameters:
        //  parameter: Unused.
        private void onReset(object parameter)
        {
            // The permissions are reset first; each selector is then passed to onChange so the
            // tooltips and any rebalancing are redone. If the defaults sum to 100, every call
            // finds a delta of 0 and only the tooltips are rewritten.
            Singleton<LandingShipManager>.getInstance().getLandingPermissions().reset();
            // Since the controls are built within the constructor and don't retain a pointer to the specializations,
            // they just update all labels as opposed to updating the individual item.
            for (int j = 0; j < mSpecializationAmountSelectors.Count; j++)
            {
                onChange(mSpecializationAmountSelectors[j]);
            }
        }

        // Gets the percentage of colonists that have a specific specialization.
        // Parameters:
        //  specialization: Pointer to the specialization.
        // Returns: the percentage of the specified specialization.
        public int getSpecializationPercentage(Specialization specialization)
        {
            // With zero colonists this returns 0 rather than dividing. Integer division truncates,
            // so 1 of 3 colonists gives 33.
            int colonistCount = Character.getCountOfType<Colonist>();
            if (colonistCount > 0)
            {
                return 100 * Character.getCountOfSpecialization(specialization) / Character.getCountOfType<Colonist>();
            }

            return 0;
        }

        // Callback invoked when the colonists checkbox is toggled.
        // Parameters:
        //  parameter: Callback parameter value depending on the GUI item.
        public void onToggle(object parameter)
        {
            // The callback parameter is ignored; only the colonists tick state decides.
            foreach (GuiLabelItem specialization in mSpecializationLabelItems)
            {
                specialization.setEnabled(mColonistsLabelItem.isTicked());
            }

            bool enabled = mColonistsLabelItem.isTicked();
            mDesiredItem.setEnabled(enabled);
            mCurrentItem.setEnabled(enabled);
            mResetItem.setEnabled(enabled);
            // Uses the label list's count to index the other two lists, which are filled alongside
            // it.
            for (int i = 0; i < mSpecializationLabelItems.Count; i++)
            {
                mSpecializationAmountSelectors[i].setEnabled(enabled);
                mSpecializationCurrentItems[i].setEnabled(enabled);
            }
        }

        // Callback invoked when the percentage of a specialization is changed.
        // Parameters:
        //  parameter: Pointer to the amount selector that was changed.
        public void onChange(object parameter)
        {
            // Sums the stored desired percentages over all colonist specializations.
            int totalPercentage = 0;
            int specializationCount = SpecializationList.getColonistSpecializations().Count;
            foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
            {
                totalPercentage += mLandingPermissions.getSpecializationPercentage(specialization).get();
            }

            // The changed value is kept; the others are adjusted so that they all add up to 100.
            int sourceIndex = mSpecializationAmountSelectors.IndexOf((GuiAmountSelector)parameter);
            // sourceIndex is the changed selector's position. A positive delta means the total is
            // over 100 and other selectors must drop; a negative delta means it is under 100 and
            // they must rise.
            int delta = totalPercentage - MaxPercentagePerSpecialization;

            // Reduce or increase the neighbouring values
            int specializationIndex = (sourceIndex + 1) % specializationCount;
            // Starts at the selector after the changed one and wraps with modulo, so changing the
            // last of four starts at index 0. For example, with four at 25 and the first raised to
            // 30, the total is 105 and the delta 5, so index 1 drops from 25 to 20 and the loop
            // ends. Selectors already at 0 are passed over.
            while (delta > 0)
            {
                GuiAmountSelector amountSelector = mSpecializationAmountSelectors[specializationIndex];
                int percentage = amountSelector.getCurrent();
                if (percentage > 0)
                {
                    int newDelta = Mathf.Min(delta, percentage);
                    delta -= newDelta;
                    amountSelector.setCurrent(percentage - newDelta);
                }

                specializationIndex = (specializationIndex + 1) % specializationCount;
            }

            // For example, with four at 25 and the second lowered to 10, the total is 85 and the
            // delta -15, so index 2 rises from 25 to 40. No single step lifts a selector above
            // 100.
            while (delta < 0)
            {
                GuiAmountSelector amountSelector = mSpecializationAmountSelectors[specializationIndex];
                int percentage = amountSelector.getCurrent();
                if (percentage < MaxPercentagePerSpecialization)
                {
                    int newDelta = Mathf.Min(-delta, MaxPercentagePerSpecialization - percentage);
                    delta += newDelta;
                    amountSelector.setCurrent(percentage + newDelta);
                }

                specializationIndex = (specializationIndex + 1) % specializationCount;
            }

            // Every tooltip is rewritten because either loop may have changed any selector; index
            // i pairs each selector with the specialization at the same position.
            for (int i = 0; i < mSpecializationAmountSelectors.Count; i++)
            {
                GuiAmountSelector selector = mSpecializationAmountSelectors[i];
                Specialization specialization = SpecializationList.getColonistSpecializations()[i];
                selector.setTooltip(StringList.get("tooltip_specialization_target", selector.getCurrent() + "%", specialization.getNamePlural()));
            }
        }

        // Gets the maximum width of this menu.
        //
        // Returns: The width.
        public override float getWidth()
        {
            return 0.5f * Screen.height;
        }
    };
}
