/*
 * Defines colony goals as data-driven objects: each concrete milestone sets only thresholds or
 * flags in its constructor. The shared check() and getDescription() read those fields to test the
 * live colony state and to build the requirement text shown to the player. MilestoneList registers
 * one instance of each milestone. MilestoneManager walks that list one entry per update, records
 * completions in a set, fires the completion callback and adds the milestone to the player
 * profile. Completed milestones persist in saves by class name, and init must supply the callback
 * before any milestone can complete.
 */
namespace Planetbase
{
    using System.Collections.Generic;

    public abstract class Milestone : Localizable
    {
        /// <summary>
        /// Bit flags combined into mFlags for conditions that are not simple thresholds; check
        /// requires every flag that is set.
        /// </summary>
        protected const int FlagSurviveOneDay           = 1 << 0;
        protected const int FlagIncreasePopulation      = 1 << 1;

        protected string mName;
        protected string mText;
        /// <summary>
        /// Threshold and requirement fields default to zero or null, which check and getDescription
        /// treat as no requirement, so a subclass sets only what it needs.
        /// </summary>
        protected ModuleType[] mRequiredModules;
        protected ComponentType[] mRequiredComponents;
        protected int mPopulation;
        protected int mBots;
        protected int mPower;
        protected int mTechs;
        protected int mFlags;
        /// <summary>
        /// Read only through getFocusModuleType here; null unless a subclass sets it.
        /// </summary>
        protected ModuleType mFocusModuleType;
        protected int mPrestige;

        protected Milestone()
        {
            // Strings are loaded at construction, so StringList must be ready before any
            // milestone, and therefore MilestoneList, is built.
            initStrings();
        }

        public void initStrings()
        {
            // Keys come from the concrete class name via Util.camelCaseToLowercase, and the text
            // key adds a _text suffix; renaming a subclass changes both keys and also the name
            // written by MilestoneManager.serialize.
            mName = StringList.get(Util.camelCaseToLowercase(GetType().Name));
            mText = StringList.get(Util.camelCaseToLowercase(GetType().Name) + "_text");
        }

        public string getName()
        {
            return mName;
        }

        public string getText()
        {
            return mText;
        }

        public ModuleType getFocusModuleType()
        {
            return mFocusModuleType;
        }

        private bool hasFlag(int flag)
        {
            return ((mFlags & flag) != 0);
        }

        /// <summary>
        /// Returns true only when every configured requirement holds. Each test returns false early
        /// and unset requirements are skipped, so a milestone with nothing configured is always
        /// met.
        /// </summary>
        public bool check()
        {
            if ( hasFlag(FlagSurviveOneDay) )
            {
                // Survival needs a full in-game day to have passed and no net loss of colonists:
                // fewer colonists than the planet's starting humans fails even after the day.
                if ( Colony.getInstance().getGameTime() < EnvironmentManager.getInstance().getTime1Day() )
                {
                    return false;
                }
                else if ( Character.getCountOfType<Colonist>() < PlanetManager.getCurrentPlanet().getStartingHumans() )
                {
                    return false;
                }
            }

            if ( hasFlag(FlagIncreasePopulation) )
            {
                Planet planet = PlanetManager.getCurrentPlanet();
                // Strictly greater than the starting count: with 4 starting humans, 4 colonists
                // fails and 5 passes.
                if ( Character.getCountOfType<Colonist>() <= planet.getStartingHumans() )
                {
                    return false;
                }
            }

            if ( mTechs > 0 )
            {
                // MilestoneTechnocracy sets mTechs to the count of all techs, so its acquired
                // count must reach that total.
                if ( TechManager.getInstance().getAcquiredCount() < mTechs )
                {
                    return false;
                }
            }

            if ( mPopulation > 0 )
            {
                if ( Character.getCountOfType<Colonist>() < mPopulation )
                {
                    return false;
                }
            }

            if ( mBots > 0 )
            {
                if ( Character.getCountOfType<Bot>() < mBots )
                {
                    return false;
                }
            }

            if ( mPrestige > 0 )
            {
                if ( Colony.getInstance().getPrestigeIndicator().getValue() < mPrestige )
                {
                    return false;
                }
            }

            if ( mPower > 0 )
            {
                // Only the largest grid counts, so generation split across disconnected grids does
                // not add up, and with no grid at all the test fails.
                Grid largestGrid = Grid.getLargest();
                if ( largestGrid == null || largestGrid.getTotalPowerGeneration() < mPower )
                {
                    return false;
                }
            }

            if ( mRequiredModules != null )
            {
                foreach ( ModuleType requiredModule in mRequiredModules )
                {
                    // Each listed type needs at least one instance returned by findOperational; a
                    // single missing type fails the whole check.
                    if ( Module.findOperational(requiredModule) == null )
                    {
                        return false;
                    }
                }
            }

            if ( mRequiredComponents != null )
            {
                foreach ( ComponentType requiredComponent in mRequiredComponents )
                {
                    if ( ConstructionComponent.findOperational(requiredComponent) == null )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one line per configured requirement in a fixed order; Trim removes the trailing
        /// newline.
        /// </summary>
        public string getDescription()
        {
            string description = string.Empty;

            if ( hasFlag(FlagSurviveOneDay) )
            {
                description += StringList.get("survive_one_day") + "\n";
            }

            if ( hasFlag(FlagIncreasePopulation) )
            {
                description += StringList.get("increase_population") + "\n";
            }

            if ( mPrestige > 0 )
            {
                description += StringList.get("reach_prestige") + ": " + mPrestige + "\n";
            }

            if ( mTechs > 0 )
            {
                description += StringList.get("acquire_techs", (float)mTechs) + "\n";
            }

            if ( mPopulation > 0 )
            {
                description += StringList.get("reach_population") + ": " + mPopulation + "\n";
            }

            if ( mBots > 0 )
            {
                description += StringList.get("build_bots", mBots.ToString()) + "\n";
            }

            if ( mPower > 0 )
            {
                description += StringList.get("generate_power", Util.powerToString(mPower)) + "\n";
            }

            if ( mRequiredComponents != null )
            {
                description += StringList.get("build") + ": ";
                // Names are joined with commas and the last is written without a separator; index
                // Length - 1 is read, so a non-null array must have at least one entry.
                for ( int i = 0; i < mRequiredComponents.Length - 1; ++i )
                {
                    description += mRequiredComponents[i].getName() + ", ";
                }
                description += mRequiredComponents[mRequiredComponents.Length - 1].getName();
            }

            if ( mRequiredModules != null )
            {
                // Components and modules share one build line: when components were listed, the
                // modules continue it after a comma, so three components and two modules give one
                // line of five names.
                if ( mRequiredComponents == null )
                {
                    description += StringList.get("build") + ": ";
                }
                else
                {
                    description += ", ";
                }

                for ( int i = 0; i < mRequiredModules.Length - 1; ++i )
                {
                    description += mRequiredModules[i].getName() + ", ";
                }
                description += mRequiredModules[mRequiredModules.Length - 1].getName() + "\n";
            }

            return description.Trim();
        }
    }

    public class MilestoneSurvival : Milestone
    {
        public MilestoneSurvival()
        {
            mFlags = FlagSurviveOneDay;
        }
    }

    public class MilestoneSelfSufficiency : Milestone
    {
        public MilestoneSelfSufficiency()
        {
            mRequiredComponents = new ComponentType[] { TypeList<ComponentType, ComponentTypeList>.find<BioplasticProcessor>(),
                                                        TypeList<ComponentType, ComponentTypeList>.find<MetalProcessor>(),
                                                        TypeList<ComponentType, ComponentTypeList>.find<MealMaker>() };

            mRequiredModules = new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeMine>(),
                                                  TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeBioDome>() };
        }
    }

    public class MilestoneExpansion : Milestone
    {
        public MilestoneExpansion()
        {
            mFlags = FlagIncreasePopulation;
        }
    }

    public class MilestoneStanding : Milestone
    {
        public MilestoneStanding()
        {
            mPrestige = 100;
        }
    }

    public class MilestoneCentury : Milestone
    {
        public MilestoneCentury()
        {
            mPopulation = 100;
        }
    }

    public class MilestoneRobotization : Milestone
    {
        public MilestoneRobotization()
        {
            mBots = 10;
        }
    }

    public class MilestonePowerMonger : Milestone
    {
        public MilestonePowerMonger()
        {
            mPower = 500000;
            mFocusModuleType = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>();
        }
    }

    public class MilestoneMegalomania : Milestone
    {
        public MilestoneMegalomania()
        {
            mRequiredModules = new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeMonolith>() };
            mFocusModuleType = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeMonolith>();
        }
    }

    public class MilestoneTechnocracy : Milestone
    {
        public MilestoneTechnocracy()
        {
            // Counted once at construction, so the target is the number of techs in TechList at
            // the time MilestoneList is built.
            mTechs = TypeList<Tech, TechList>.getCount();
        }
    }

    public class MilestoneConsolidation : Milestone
    {
        public MilestoneConsolidation()
        {
            mPopulation = 300;
        }
    }

    public class MilestoneList : TypeList<Milestone, MilestoneList>
    {
        public MilestoneList()
        {
            // This order is the round-robin order used by MilestoneManager.update, and
            // mLastChecked holds an index into it.
            add(new MilestoneSurvival());
            add(new MilestoneSelfSufficiency());
            add(new MilestoneExpansion());
            add(new MilestoneStanding());
            add(new MilestoneCentury());
            add(new MilestoneRobotization());
            add(new MilestonePowerMonger());
            add(new MilestoneMegalomania());
            add(new MilestoneTechnocracy());
            add(new MilestoneConsolidation());
        }
    }

    public class MilestoneManager : Singleton<MilestoneManager>
    {
        /// <summary>
        /// Each milestone is the single shared instance from MilestoneList, so reference equality
        /// in this set identifies it.
        /// </summary>
        private HashSet<Milestone>      mCompletedMilestones = new HashSet<Milestone>();
        private GuiDefinitions.Callback mCompletionCallback;
        /// <summary>
        /// Index of the next milestone to test; it wraps modulo the list size.
        /// </summary>
        private int                     mLastChecked;

        public void update(float timeStep)
        {
            // Tests just one milestone per call, so with the ten registered milestones each is
            // rechecked once every ten updates. While a challenge is enabled nothing is checked
            // and the index does not advance.
            if ( !ChallengeManager.getInstance().isChallengeEnabled() )
            {
                Milestone milestone = TypeList<Milestone, MilestoneList>.get()[mLastChecked];
                // Milestones already completed are skipped without calling check, so completion
                // fires once per milestone until the set changes.
                if ( !mCompletedMilestones.Contains(milestone) && milestone.check() )
                {
                    onMilestoneCompleted(milestone);
                }

                mLastChecked = (mLastChecked + 1)%TypeList<Milestone, MilestoneList>.get().Count;
            }
        }

        public void onMilestoneCompleted(Milestone milestone)
        {
            // The callback runs before the milestone is marked completed and is invoked without a
            // null test, so init must have been called first.
            mCompletionCallback(milestone);
            mCompletedMilestones.Add(milestone);

            // Unlock the first time.
            Profile profile = Profile.getInstance();
            // Records the milestone against the current planet index in the persistent profile and
            // saves it at once, separately from the colony data written by serialize.
            profile.addPlanetMilestone(PlanetManager.getInstance().getCurrentPlanetIndex(), milestone);
            profile.save();
        }

        public void serialize(System.Xml.XmlNode rootNode, string name)
        {
            System.Xml.XmlNode node = Serialization.createNode(rootNode, name);
            foreach ( Milestone milestone in mCompletedMilestones )
            {
                // Stores the class name, which deserialize passes to MilestoneList.find.
                Serialization.serializeString(node, "milestone", milestone.GetType().Name);
            }
        }

        public void deserialize(System.Xml.XmlNode node)
        {
            foreach ( System.Xml.XmlNode childNode in node.ChildNodes )
            {
                Milestone milestone = MilestoneList.find(Serialization.deserializeString(childNode));
                // Names that are not found are dropped; the set is not cleared first, so earlier
                // entries stay, and re-adding an existing entry has no effect.
                if ( milestone != null )
                {
                    mCompletedMilestones.Add(milestone);
                }
            }
        }

        public bool isCompleted(Milestone milestone)
        {
            return mCompletedMilestones.Contains(milestone);
        }

        public void init(GuiDefinitions.Callback completionCallback)
        {
            mCompletionCallback = completionCallback;
        }
    }
}
