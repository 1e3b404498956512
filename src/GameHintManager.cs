using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// An in-game hint to display. With each hint there is a help window and a chat window that link to each other.
    /// </summary>
    /// <see cref="GameHintManager"/>
    public class GameHint
    {
        /// <summary>
        /// Bit flags that can be combined; each one adds a further requirement in isRelevant.
        /// </summary>
        public const int FlagNoConnections  = 1 << 0;
        public const int FlagColonyShip     = 1 << 1;
        public const int FlagOnDisaster     = 1 << 2;

        private ConditionType mConditionType;
        private HelpItem mHelpItem;
        private ModuleType[] mRequiredModuletypes;
        private int mFlags;
        private float mGameTime;
        /// <summary>
        /// -1 disables the prestige check, which only applies when the value is above zero.
        /// </summary>
        private float mPrestige = -1;

        /// <summary>
        /// GameHint class constructor.
        /// </summary>
        /// <param name="helpItem">The help item to use in the hint's help window and chat window.</param>
        /// <param name="minGameTime">The minimum gametime before the hint is displayed. Used to don't overwhelm the player at the beginning of the game.</param>
        /// <param name="requiredModuleTypes">The module types required to be built before the chat window is displayed.</param>
        /// <see cref="GameHintManager"/>
        public GameHint(string helpItem, int flags, float minGameTime, ModuleType[] requiredModuleTypes)
        {
            init(helpItem, flags, minGameTime, requiredModuleTypes, null);
        }

        /// <summary>
        /// GameHint class constructor.
        /// </summary>
        /// <param name="helpItem">Pertinent help item to the hint to display in the chat and help windows.</param>
        /// <param name="requiredModuleTypes">Required module types that must be built before the chat window is shown.</param>
        /// <see cref="GameHintManager"/>
        public GameHint(string helpItem, ModuleType[] requiredModuleTypes)
        {
            init(helpItem, 0, 0, requiredModuleTypes, null);
        }

        /// <summary>
        /// GameHint class constructor.
        /// </summary>
        /// <param name="helpItem">Pertinent help item to the hint to display in the chat and help windows.</param>
        /// <param name="conditionType">The human condition that must be present before the chat window is displayed.</param>
        public GameHint(string helpItem, ConditionType conditionType)
        {
            init(helpItem, 0, 0, null, conditionType);
        }

        /// <summary>
        /// Gets the hint Id.
        /// </summary>
        /// <returns>The constructed hint id.</returns>
        public string getId()
        {
            // The minimum time is part of the id, so hints sharing a help item but with different
            // times are tracked separately, e.g. "connection40" and "connection70".
            return mHelpItem.getId() + (int) mGameTime;
        }

        /// <summary>
        /// Initializes the hint parameters.
        /// </summary>
        private void init(string helpItem, int flags, float minGameTime, ModuleType[] requiredModuleTypes, ConditionType conditionType)
        {
            // Requires HelpManager to be loaded already.
            mHelpItem = Singleton<HelpManager>.getInstance().findItem(helpItem);

            if (mHelpItem == null)
            {
                Debug.LogWarning("Could not find help item: " + helpItem);
            }

            mFlags = flags;
            mGameTime = minGameTime;
            mRequiredModuletypes = requiredModuleTypes;
            mConditionType = conditionType;
        }

        /// <summary>
        /// Finds whether a particular hint is relevant to the current game state, according to the parameters supplied during construction.
        /// </summary>
        /// <returns>
        /// False if the game time is less than the minimum game time, if a flag's requirement is not met,
        /// if any required module is not built, if the prestige ratio is below the target prestige, or if no human has the required condition.
        /// </returns>
        public bool isRelevant()
        {
            if (Singleton<Colony>.getInstance().getGameTime() < mGameTime)
            {
                return false;
            }
            if ((mFlags & FlagNoConnections) != 0)
            {
                // Shown only while no connection exists and there are at least two constructions
                // that could be joined.
                if (Connection.any() || Construction.getCount() < 2)
                {
                    return false;
                }
            }
            if ((mFlags & FlagOnDisaster) != 0)
            {
                if (!Singleton<DisasterManager>.getInstance().anyInProgress())
                {
                    return false;
                }
            }
            if ((mFlags & FlagColonyShip) != 0)
            {
                if (Ship.getFirstOfType<ColonyShip>() == null)
                {
                    return false;
                }
            }
            if (mRequiredModuletypes != null)
            {
                for (int i = 0; i < mRequiredModuletypes.Length; ++i)
                {
                    if (!Module.isModuleTypeBuilt(mRequiredModuletypes[i]))
                    {
                        return false;
                    }
                }
            }
            // Compared against the prestige indicator ratio, e.g. 0.075 means the ratio must reach
            // 7.5%.
            if (mPrestige > 0)
            {
                if (Singleton<Colony>.getInstance().getPrestigeIndicator().getRatio() < mPrestige)
                {
                    return false;
                }
            }
            if (mConditionType != null)
            {
                if (Human.getWithCondition(mConditionType) == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the bound help item for the hint.
        /// </summary>
        /// <returns>The requested help item.</returns>
        public HelpItem getHelpItem()
        {
            return mHelpItem;
        }

        /// <summary>
        /// Sets the prestige ratio that needs to be achieved prior to display the hint.
        /// </summary>
        public void setPrestige(float prestige)
        {
            mPrestige = prestige;
        }
    }

    /// <summary>
    /// In-game hint manager class. 
    /// Displays in-game hints in the chat window and corresponding help windows.
    /// </summary>
    /// <seealso cref="GameHint"/>
    public class GameHintManager : Singleton<GameHintManager>
    {
        /// <summary>
        /// Hints are checked about every 2.15 s rather than every frame.
        /// </summary>
        private const float TickPeriod = 2.15f;

        // A list of all game hints.
        private List<GameHint> mHints = new List<GameHint>();
        // The ids of the hints that have already been shown.
        private HashSet<string> mShownHints = new HashSet<string>();
        // The game action command to set up the help window from a chat click
        private GuiDefinitions.Callback mHelpCallback;
        /// <summary>
        /// Starting at TickPeriod means the first update call already runs a tick.
        /// </summary>
        private float mTickTime = TickPeriod;

        /// <summary>
        /// Constructor for GameHintManager.
        /// </summary>
        public GameHintManager()
        {
            // The same help item at 40, 70 and 100 repeats the reminder while no connection has
            // been built.
            add(new GameHint("connection", GameHint.FlagNoConnections, 40, null));
            add(new GameHint("connection", GameHint.FlagNoConnections, 70, null));
            add(new GameHint("connection", GameHint.FlagNoConnections, 100, null));
            add(new GameHint("power_grid", 0, 120, new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>() }));
            add(new GameHint("landing_permissions", new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeLandingPad>() }));
            add(new GameHint("security_controls", GameHint.FlagOnDisaster, 0, null));
            add(new GameHint("security_controls", new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeControlCenter>() }));
            add(new GameHint("oxygen_flow", 0, 180, new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeOxygenGenerator>() }));
            add(new GameHint("colony_ship", GameHint.FlagColonyShip, 240, null));
            add(new GameHint("resources", 0, 1800, null));
            add(new GameHint("manufacture_limits", 0, 0, new ModuleType[] { TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeFactory>() }));
            add(new GameHint("Malnutrition", TypeList<ConditionType, ConditionTypeList>.find<ConditionMalnutrition>()));
            // The prestige threshold is set after construction because no constructor accepts it.
            GameHint hint = new GameHint("Guard", 0, 0, null);
            hint.setPrestige(0.075f);
            add(hint);
        }

        /// <summary>
        /// Initializes the GameHintManager with the game action callback method for turning chat window into a help window.
        /// </summary>
        /// <param name="helpCallback">The game action callback method from a chat window to a help window.</param>
        public void init(GuiDefinitions.Callback helpCallback)
        {
            mHelpCallback = helpCallback;
        }

        /// <summary>
        /// Adds a game hint to the GameHintManager's internal list of game hints.
        /// </summary>
        /// <param name="gameHint">Game Hint to add to the list.</param>
        private void add(GameHint gameHint)
        {
            mHints.Add(gameHint);
        }

        /// <summary>
        /// Evaluates game hints to display. Display is done at a semi-connstant interval, TickPeriod.
        /// </summary>
        public void update(float timeStep)
        {
            mTickTime += timeStep;
            // The leftover time is dropped on reset, so the interval can drift slightly longer.
            if (mTickTime > TickPeriod)
            {
                tick();
                mTickTime = 0;
            }
        }

        /// <summary>
        /// Go through the game hints to find any that are relevant TO the current game state that are also unseen or unread.
        /// Displays message in the chat window that can be clicked on to open the corresponding help for more information.
        /// </summary>
        private void tick()
        {
            for (int i = 0; i < mHints.Count; ++i)
            {
                GameHint hint = mHints[i];
                HelpItem helpItem = hint.getHelpItem();

                // Display a message entry in the chat window, per relevancy
                if (!mShownHints.Contains(hint.getId()) && hint.isRelevant())
                {
                    // The help item id is passed to onClick as the parameter, which forwards it to
                    // the help callback.
                    Message message = new Message(StringList.get("game_hint") + ": " + helpItem.getTitle(), ResourceList.StaticIcons.Help, onClick, helpItem.getId(), 12);
                    message.setTargetIcon(helpItem.getIcon());

                    Singleton<MessageLog>.getInstance().addMessage(message);
                    mShownHints.Add(hint.getId());
                }
            }
        }

        public void serialize(XmlNode rootNode, string name)
        {
            XmlNode node = Serialization.createNode(rootNode, name);

            string hintList = "";

            foreach (string shownHint in mShownHints)
            {
                // Space-separated, so ids must not contain spaces; a trailing space is always left
                // at the end.
                hintList += shownHint + " ";
            }

            Serialization.serializeString(node, "shown-hints", hintList);
        }

        public void deserialize(XmlNode node)
        {
            if (node != null)
            {
                string hintList = Serialization.deserializeString(node["shown-hints"]);
                string[] hints = hintList.Split(' ');

                foreach (string hint in hints)
                {
                    // Skips the empty entries produced by the trailing and any doubled spaces.
                    if (hint.Length > 0)
                    {
                        // Ids are added to the set already held, so earlier entries are not
                        // cleared here.
                        mShownHints.Add(hint);
                    }
                }
            }
        }

        public void onClick(object parameter)
        {
            // init must have been called first; otherwise mHelpCallback is null.
            mHelpCallback(parameter);
        }
    }
}
