namespace Planetbase
{
    using System.Collections.Generic;
    using System.Reflection;

    public class Message
    {
        public const float DefaultTime = 10f;
        public const float ImportantTime = 25f;
        public const float HintTime = 50f;

        public const int FlagWarning               = 1 << 0;
        public const int FlagPowerDown             = 1 << 1;
        public const int FlagImportant             = 1 << 2;
        public const int FlagHint                  = 1 << 3;

        private UnityEngine.Texture2D mIcon;
        private Selectable mTargetSelectable;
        private UnityEngine.Texture2D mTargetIcon;
        private string mDescription;
        private float mTimeLeft;
        private float mTotalTime;
        private int mFlags;
        private GuiDefinitions.Callback mCallback;
        private object mParameter;
        private UnityEngine.Vector3 mTargetPosition = UnityEngine.Vector3.zero;
        private int mCondensationCount = 1;
        private Message mCondendensedMessage;

        public static Message StructuresBuilt;
        public static Message ComponentsBuilt;
        public static Message StructuresNoPower;
        public static Message StructuresNoWater;
        public static Message StructuresNoOxygen;
        public static Message Intruders;
        public static Message IntrudersKilled;
        public static Message DeathGeneric;
        public static Message DeathOxygen;
        public static Message DeathStarvation;
        public static Message DeathDehydration;
        public static Message DeathBot;

        public Message(string description, UnityEngine.Texture2D icon, Selectable targetSelectable, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = targetSelectable;
            mIcon = icon;
            if ( mIcon == null )
            {
                mIcon = ResourceList.StaticIcons.MessageAlert;
            }
            mTargetIcon = targetSelectable.getIcon();
            mTargetPosition = targetSelectable.getPosition();
            mFlags = flags;
            init();
        }

        public Message(string description, UnityEngine.Texture2D icon, UnityEngine.Texture2D targetIcon, UnityEngine.Vector3 targetPosition, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mTargetIcon = targetIcon;
            mTargetPosition = targetPosition;
            mFlags = flags;
            init();
        }

        public Message(string description, UnityEngine.Texture2D icon, int flags)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mFlags = flags;
            init();
        }

        public Message(string description, UnityEngine.Texture2D icon, GuiDefinitions.Callback callback, object parameter, int flags = 0)
        {
            mDescription = description;
            mTargetSelectable = null;
            mIcon = icon;
            mTargetIcon = null;
            mCallback = callback;
            mParameter = parameter;
            mFlags = flags;
            init();
        }

        public Message(string description, int flags = 0)
        {
            mDescription = description;
            mIcon = ResourceList.StaticIcons.MessageAlert;
            mFlags = flags;
            init();
        }

        static Message()
        {
            initStrings();
        }

        public bool hasFlag(int flag)
        {
            return ((mFlags & flag) != 0);
        }

        public void init()
        {
            if ( hasFlag(FlagHint) )
            {
                mTotalTime = HintTime;
            }
            else if ( hasFlag(FlagImportant) )
            {
                mTotalTime = ImportantTime;
            }
            else
            {
                mTotalTime = DefaultTime;
            }
            mTimeLeft = mTotalTime;
        }

        public UnityEngine.Texture2D getIcon()
        {
            return mIcon;
        }

        public UnityEngine.Texture2D getTargetIcon()
        {
            return mTargetIcon;
        }

        public UnityEngine.Vector3 getTargetPosition()
        {
            if ( mTargetSelectable != null && !mTargetSelectable.isDestroyed() )
            {
                return mTargetSelectable.getPosition();
            }
            return mTargetPosition;
        }

        public string getDescription()
        {
            if ( mCondensationCount < 2 )
            {
                return mDescription;
            }
            else
            {
                return mDescription + " (x" + mCondensationCount + ")";
            }
        }

        public bool update(float timeStep)
        {
            float previousTimeLeft = mTimeLeft;
            mTimeLeft -= timeStep;

            // Fires once per message, on the frame its remaining time first drops to half a second
            // below the total time, which is when the slide-in animation ends. Comparing both the
            // previous and the new time keeps the sound from repeating on later frames. A message
            // that is reset by init() crosses this point again and plays its sound again.
            if ( previousTimeLeft > mTotalTime - 0.5f && mTimeLeft <= mTotalTime - 0.5f )
            {
                if ( hasFlag(FlagWarning) )
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().MessageAlert);
                }
                else if ( hasFlag(FlagPowerDown) )
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().MessagePowerDown);
                }
                else
                {
                    AudioPlayer.getInstance().play(SoundList.getInstance().Message);
                }
            }

            // A message whose target is destroyed is cut to at most one second, so it fades out
            // soon instead of pointing at something that is gone. Messages with no selectable
            // target are never shortened here.
            if ( mTargetSelectable != null &&
                 mTargetSelectable.isDestroyed() &&
                 mTimeLeft > 1f )
            {
                mTimeLeft = 1f;
            }

            // Returns true once the time is used up. The owning log removes the message when this
            // happens.
            return ( mTimeLeft <= 0f );
        }

        public float getRenderOffset()
        {
            // In the last half second the offset goes from 0 to 1 while the message slides out.
            // For example, 0.25s left gives an offset of 1 - 0.5 = 0.5.
            if ( mTimeLeft < 0.5f )
            {
                return 1f - mTimeLeft * 2f;
            }
            else if ( mTimeLeft > mTotalTime - 0.5f )
            {
                return 2f * (mTimeLeft - (mTotalTime - 0.5f));
            }

            return 0f;
        }

        public float getTimeElapsed()
        {
            return mTotalTime - mTimeLeft;
        }

        public float getFlashing()
        {
            // A single flash runs in the window between 0.5s and 0.75s after the message appears.
            // Inside it, the value rises from 0 to 1 and falls back to 0 (a triangle shape),
            // peaking at the midpoint, 0.625s after appearing.
            float max = mTotalTime - 0.5f;
            float min = mTotalTime - 0.75f;
            if ( mTimeLeft < max && mTimeLeft > min )
            {
                float value = (mTimeLeft - min)/(max - min);
                return 1f - UnityEngine.Mathf.Abs(value - 0.5f) * 2f;
            }

            // After that window, important messages blink on and off each second, based on whether
            // the rounded time left is even.
            if ( hasFlag(FlagImportant) )
            {
                if ( UnityEngine.Mathf.RoundToInt(mTimeLeft)%2 == 0 )
                {
                    return 1f;
                }
            }

            return 0f;
        }

        public Selectable getTargetSelectable()
        {
            return mTargetSelectable;
        }

        public float getTimeLeft()
        {
            return mTimeLeft;
        }

        public void dismiss()
        {
            // Messages are not removed straight away. They are cut to half a second so they play
            // the slide-out animation from getRenderOffset. Messages already inside that last half
            // second keep their own time.
            if( mTimeLeft > 0.5f )
            {
                mTimeLeft = 0.5f;
            }
        }

        public void onClick(int button)
        {
            // Only button 0 runs the callback or moves the camera. Any other button just dismisses
            // the message.
            if ( button == 0 )
            {
                // A callback takes priority over camera scrolling. A target position of exactly
                // zero counts as "no target", so such messages never move the camera.
                if ( mCallback != null )
                {
                    mCallback(mParameter);
                }
                else if ( mTargetPosition != UnityEngine.Vector3.zero )
                {
                    // Uses getTargetPosition rather than the stored field, so the camera goes to
                    // where the selectable is now if it still exists.
                    CameraManager.getInstance().scrollToPosition(getTargetPosition());
                }
            }

            dismiss();
        }

        public void setTargetIcon(UnityEngine.Texture2D targetIcon)
        {
            mTargetIcon = targetIcon;
        }

        public void setCondensedMessage(Message condendensedMessage)
        {
            mCondendensedMessage = condendensedMessage;
        }

        public Message getCondensedMessage()
        {
            return mCondendensedMessage;
        }

        public void setTargetPosition(UnityEngine.Vector3 targetPosition)
        {
            mTargetPosition = targetPosition;
        }

        public void setCondensationCount(int condensationCount)
        {
            mCondensationCount = condensationCount;
        }

        public int getCondensationCount()
        {
            return mCondensationCount;
        }

        /// <summary>
        /// These shared instances are built once, by the static constructor. A shared instance can
        /// be returned to the log more than once, and its condensation count and timer change each
        /// time it is reused.
        /// </summary>
        public static void initStrings()
        {
            StructuresBuilt = new Message(StringList.get("message_structures_completed"), ResourceList.StaticIcons.BuildInterior, 0);
            ComponentsBuilt = new Message(StringList.get("message_components_completed"), ResourceList.StaticIcons.BuildInterior, 0);
            StructuresNoPower = new Message(StringList.get("message_structures_no_power"), ResourceList.StaticIcons.PowerConsumption, FlagPowerDown);
            StructuresNoWater = new Message(StringList.get("message_structures_no_water"), ResourceList.StaticIcons.WaterConsumption, FlagWarning);
            StructuresNoOxygen = new Message(StringList.get("message_structures_no_oxygen"), ResourceList.StaticIcons.OxygenConsumption, FlagWarning);
            Intruders = new Message(StringList.get("message_intruders"), ResourceList.StaticIcons.Intruder, 0);
            // A zero target position means clicking these messages does not move the camera; see
            // onClick.
            IntrudersKilled = new Message(StringList.get("message_intruders_killed"), ResourceList.StaticIcons.Death, ResourceList.StaticIcons.Intruder, UnityEngine.Vector3.zero);
            DeathGeneric = new Message(StringList.get("message_colonists_died"), ResourceList.StaticIcons.Death, ResourceList.StaticIcons.Male, UnityEngine.Vector3.zero);
            DeathOxygen = new Message(StringList.get("message_colonists_died_oxygen"), ResourceList.StaticIcons.Death, 0);
            DeathStarvation = new Message(StringList.get("message_colonists_died_starvation"), ResourceList.StaticIcons.Death, 0);
            DeathDehydration = new Message(StringList.get("message_colonists_died_dehydration"), ResourceList.StaticIcons.Death, 0);
            DeathBot = new Message(StringList.get("message_bots_died"), ResourceList.StaticIcons.Condition, 0);
        }
    }

    /// <summary>
    /// Holds the messages shown on screen, in the order they were added. A newly added message past
    /// MaxMessages does not remove older ones. Instead it dismisses the oldest message that is not
    /// important, so the list can briefly hold more than MaxMessages.
    /// </summary>
    public class MessageLog : Singleton<MessageLog>
    {
        private const int MaxMessages = 5;
        private List<Message> mMessages = new List<Message>();

        public void dismissMessages(Selectable selectable)
        {
            for ( int i = 0; i < mMessages.Count; ++i )
            {
                if ( mMessages[i].getTargetSelectable() == selectable )
                {
                    mMessages[i].dismiss();
                }
            }
        }

        public void addMessage(Message message)
        {
            // A message with the same text and the same target as one already shown is dropped, so
            // repeated events do not stack up. The comparison uses getDescription, which includes
            // any "(xN)" suffix. A condensed message with a count of 2 or more therefore no longer
            // matches its plain text.
            for ( int i = 0; i < mMessages.Count; ++i )
            {
                if ( mMessages[i].getDescription() == message.getDescription() &&
                     mMessages[i].getTargetSelectable() == message.getTargetSelectable() )
                {
                    return;
                }
            }

            // Grouping: a message can name a shared "condensed" message that stands in for all its
            // repeats. If that shared message is already in the list, only its count goes up. If
            // one of its sibling messages is in the list, that entry is replaced by the shared
            // message.
            Message condensedMessage = message.getCondensedMessage();
            if ( condensedMessage != null )
            {
                for ( int i = 0; i < mMessages.Count; ++i )
                {
                    Message otherMessage = mMessages[i];
                    if ( otherMessage == condensedMessage )
                    {
                        // Restarts the timer only after the message has been visible for more than
                        // 2 seconds. This keeps a quick burst of repeats from replaying the
                        // slide-in and the sound on every repeat.
                        if ( condensedMessage.getTimeElapsed() > 2f )
                        {
                            condensedMessage.init();
                        }

                        // otherMessage is the condensed message itself here, so this writes back
                        // the position it already reports. If its target is gone, this keeps the
                        // last known position.
                        condensedMessage.setTargetPosition(otherMessage.getTargetPosition());
                        condensedMessage.setCondensationCount(condensedMessage.getCondensationCount() + 1);
                        return;
                    }
                    else if ( otherMessage.getCondensedMessage() == condensedMessage )
                    {
                        // Replaces the single message in place, so the group keeps that message's
                        // position in the list instead of moving to the end.
                        mMessages[i] = condensedMessage;

                        if ( condensedMessage.getTimeElapsed() > 2f )
                        {
                            condensedMessage.init();
                        }

                        condensedMessage.setTargetPosition(otherMessage.getTargetPosition());
                        // The count is set, not added to, because the count kept by a shared
                        // instance from an earlier group would be stale here.
                        condensedMessage.setCondensationCount(2); // Already counting with the original message.

                        return;
                    }
                }
            }

            mMessages.Add(message);

            // Dismisses the oldest non-important message that is still showing. If every message
            // is important or already fading out, nothing is dismissed and the list grows.
            if ( mMessages.Count > MaxMessages )
            {
                for ( int i = 0; i < mMessages.Count; ++i )
                {
                    if ( !mMessages[i].hasFlag(Message.FlagImportant) &&
                        mMessages[i].getTimeLeft() > 0.5f )
                    {
                        mMessages[i].dismiss();
                        break;
                    }
                }
            }
        }

        public void update(float timeStep)
        {
            int count = mMessages.Count;
            // At most one message is removed per frame. The loop breaks right after removing,
            // because the list has shifted and count is now stale. Any later message that also
            // finished is removed on a following frame, and its update skips this frame's time
            // step.
            for ( int i = 0; i < count; ++i )
            {
                if ( mMessages[i].update(timeStep) )
                {
                    // Removes by value, so if the same instance appears twice, the first
                    // occurrence is removed.
                    mMessages.Remove(mMessages[i]);
                    break;
                }
            }
        }

        public int getMessageCount()
        {
            return mMessages.Count;
        }

        public Message getMessage(int i)
        {
            return mMessages[i];
        }

        public bool contains(Message message)
        {
            return mMessages.Contains(message);
        }
    }

    /// <summary>
    /// A colony goal made of optional conditions. A count or amount of zero and a null array mean
    /// "no requirement". check() needs every set condition to hold, so a subclass that sets nothing
    /// is met at once.
    /// </summary>
    public abstract class Milestone : Localizable
    {
        protected const int FlagSurviveOneDay           = 1 << 0;
        protected const int FlagIncreasePopulation      = 1 << 1;

        protected string mName;
        protected string mText;
        protected ModuleType[] mRequiredModules;
        protected ComponentType[] mRequiredComponents;
        protected int mPopulation;
        protected int mBots;
        protected int mPower;
        protected int mTechs;
        protected int mFlags;
        protected ModuleType mFocusModuleType;
        protected int mPrestige;

        protected Milestone()
        {
            initStrings();
        }

        public void initStrings()
        {
            // The string keys come from the runtime class name. Renaming a subclass changes which
            // texts it loads, and also the name that gets saved.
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

        public bool check()
        {
            // Surviving a day also requires that the colonist count has not dropped below the
            // planet's starting humans.
            if ( hasFlag(FlagSurviveOneDay) )
            {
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
                // A strict greater-than: at least one colonist more than the starting count is
                // needed.
                if ( Character.getCountOfType<Colonist>() <= planet.getStartingHumans() )
                {
                    return false;
                }
            }

            if ( mTechs > 0 )
            {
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
                // Power is checked only against the largest grid, not the total across all grids.
                // A colony with no grid fails.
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
                // Assumes a non-null array holds at least one entry. An empty array would index at
                // -1.
                for ( int i = 0; i < mRequiredComponents.Length - 1; ++i )
                {
                    description += mRequiredComponents[i].getName() + ", ";
                }
                description += mRequiredComponents[mRequiredComponents.Length - 1].getName();
            }

            // When there are components, the modules go after them on the same "build" line,
            // separated by a comma.
            if ( mRequiredModules != null )
            {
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

            // Trim removes the trailing newline left by the last condition.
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
            // Requires every tech in the list. The count is taken when this milestone is
            // constructed.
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

    /// <summary>
    /// The order here sets the order in which MilestoneManager checks the goals.
    /// </summary>
    public class MilestoneList : TypeList<Milestone, MilestoneList>
    {
        public MilestoneList()
        {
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
        private HashSet<Milestone>      mCompletedMilestones = new HashSet<Milestone>();
        private GuiDefinitions.Callback mCompletionCallback;
        private int                     mLastChecked;

        public void update(float timeStep)
        {
            // Milestones are not tracked while a challenge is active.
            if ( !ChallengeManager.getInstance().isChallengeEnabled() )
            {
                // Only one milestone is checked per update, cycling through the list. Each goal is
                // therefore checked once every list-length updates, which keeps the cost per frame
                // flat.
                Milestone milestone = TypeList<Milestone, MilestoneList>.get()[mLastChecked];
                if ( !mCompletedMilestones.Contains(milestone) && milestone.check() )
                {
                    onMilestoneCompleted(milestone);
                }

                mLastChecked = (mLastChecked + 1)%TypeList<Milestone, MilestoneList>.get().Count;
            }
        }

        public void onMilestoneCompleted(Milestone milestone)
        {
            // init must have been called first. A null callback throws here, before the milestone
            // is recorded.
            mCompletionCallback(milestone);
            mCompletedMilestones.Add(milestone);

            // Unlock the first time.
            Profile profile = Profile.getInstance();
            // Records the milestone in the player profile for the current planet and saves at
            // once, so it stays unlocked even if the colony is never saved.
            profile.addPlanetMilestone(PlanetManager.getInstance().getCurrentPlanetIndex(), milestone);
            profile.save();
        }

        public void serialize(System.Xml.XmlNode rootNode, string name)
        {
            System.Xml.XmlNode node = Serialization.createNode(rootNode, name);
            foreach ( Milestone milestone in mCompletedMilestones )
            {
                // Saved by class name and restored through MilestoneList.find. Names that are no
                // longer found are skipped on load.
                Serialization.serializeString(node, "milestone", milestone.GetType().Name);
            }
        }

        public void deserialize(System.Xml.XmlNode node)
        {
            foreach ( System.Xml.XmlNode childNode in node.ChildNodes )
            {
                Milestone milestone = MilestoneList.find(Serialization.deserializeString(childNode));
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

    /// <summary>
    /// Base class for building types. Sizes are indexes into Module.ValidSizes. Models, costs and
    /// the per-size arrays are all indexed by that same size index.
    /// </summary>
    public abstract class ModuleType : Localizable
    {
        public enum LayoutType
        {
            Normal,
            Circular,
            Cross
        }

        public enum Panel
        {
            LandingPermissions,
            SecurityControls,
            ManufacturingLimits,
            Invalid // No panel available
        }

        public const int FlagLandingPad = 1 << 0;
        public const int FlagMine = 1 << 1;
        public const int FlagAirlock = 1 << 2;
        public const int FlagStorage = 1 << 3;
        public const int FlagDome = 1 << 4;
        public const int FlagLightAtNight = 1 << 5;
        public const int FlagNeedsWind = 1 << 6;
        public const int FlagNeedsLight = 1 << 7;
        public const int FlagNoFoundations = 1 << 8;
        public const int FlagDeadEnd = 1 << 10;
        public const int FlagWalkable = 1 << 11;
        public const int FlagBlinkingLights = 1 << 12;
        public const int FlagSnapComponents = 1 << 13;
        public const int FlagStarport = 1 << 14;
        public const int FlagAutoRotate = 1 << 15;
        public const int FlagAnimated = 1 << 16;
        public const int FlagCylindricalBase = 1 << 17;
        public const int FlagRemotelyOperated = 1 << 18;
        public const int FlagScanAnimation = 1 << 19;
        public const int FlagPriorityControls = 1 << 20;
        public const int FlagAntiMeteorLaser = 1 << 21;
        public const int FlagLightningRod = 1 << 22;
        public const int FlagDisasterDetector = 1 << 23;
        public static class EFlags { public const int DeadEnd = FlagDeadEnd; }

        protected LayoutType mLayoutType;
        /// <summary>
        /// Size indexes, not counts. mExtraSize replaces the maximum once mExtraSizeTech is
        /// acquired.
        /// </summary>
        protected int mMaxSize = 2;
        protected int mMinSize;
        protected int mDefaultSize = 1;
        protected int mExtraSize;
        protected Tech mExtraSizeTech;
        protected bool mBaseType;
        protected int mPowerStorageCapacity;
        protected int mWaterStorageCapacity;
        protected int mOxygenGeneration;
        protected int mPowerGeneration;
        protected int mWaterGeneration;
        protected bool mExterior;
        protected UnityEngine.GameObject[] mModels = new UnityEngine.GameObject[Module.ValidSizes.Length];
        protected float mHeight = 1f;
        protected int mMaxUsers = 1;
        protected ComponentType[] mComponentTypes;
        protected ComponentType[][] mComponentTypesSizes;
        /// <summary>
        /// Cost multipliers per size index; see calculateCost.
        /// </summary>
        protected int[] mBaseCosts = BaseCosts;
        protected UnityEngine.Texture2D mIcon;
        protected string mName;
        protected string mTooltip;
        protected int mFlags;
        protected ResourceAmounts mCost;
        protected float mCondicionDecayTime;
        protected ResourceType mRepairResource;
        protected List<UnityEngine.Vector2>[] mResourcePositions;
        protected Panel mRelatedPanel = Panel.Invalid;
        protected int mPrestige;
        protected float[] mRadioInterceptionChances;
        protected float[] mDisasterInterceptionChances;
        protected ModuleTypeRef mRequiredStructure;
        protected float mExteriorNavRadius;
        protected float[] mActionRadius;
        protected int[] mPowerCollection;

        public static readonly int[] BaseCosts = { 1, 2, 4, 7, 10 };
        public static string GroupName = "ModuleTypes";
        /// <summary>
        /// Meshes built while loading prefabs. They are shared by all module types and released in
        /// clear().
        /// </summary>
        private static ObjectList<UnityEngine.Mesh> mMeshes = new ObjectList<UnityEngine.Mesh>();

        public static void clear()
        {
            UnityEngine.GameObject group = UnityEngine.GameObject.Find(GroupName);
            if ( group != null )
            {
                UnityEngine.Object.Destroy(group);
            }
            mMeshes.destroyAll();
        }

        public string getName()
        {
            return mName;
        }

        public string getTooltip()
        {
            return mTooltip;
        }

        public UnityEngine.Texture2D getIcon()
        {
            return mIcon;
        }

        public UnityEngine.GameObject createModel(int sizeIndex)
        {
            // Prefabs are loaded lazily the first time any model of this type is requested.
            loadPrefabs();

            // We must have an error with size indexes
            if ( sizeIndex < mMinSize )
            {
                UnityEngine.Debug.LogError("Trying to create " + getName() + " of size " + sizeIndex
                    + " and min is " + mMinSize);
            }

            UnityEngine.GameObject model = null;
            // This only logs. Instantiate is still called with the null model afterward.
            if ( mModels[sizeIndex] == null )
            {
                UnityEngine.Debug.LogError("Model for " + GetType().Name + sizeIndex + " is NULL");
            }

            // The loaded prefab instance stays inactive as a template. Each call returns an active
            // copy of it.
            model = UnityEngine.Object.Instantiate(mModels[sizeIndex]);
            model.name = "Module Model";
            model.SetActive(true);

            return model;
        }

        public virtual bool isExterior()
        {
            return mExterior;
        }

        public int getPowerGeneration(float sizeFactor, Planet.Quantity lightAmount, Planet.Quantity almosphereDensity)
        {
            // Scaled by size, then cut for the planet. Low light halves light-powered output, and
            // thin atmosphere cuts wind-powered output to 66%. For example, 1000 * 1.5 = 1500, and
            // at low density 1500 * 66 / 100 = 990. The integer math rounds down.
            int result = UnityEngine.Mathf.RoundToInt(mPowerGeneration*sizeFactor);
            if( lightAmount == Planet.Quantity.Low && hasFlag(FlagNeedsLight) )
            {
                result /= 2;
            }

            if ( almosphereDensity == Planet.Quantity.Low && hasFlag(FlagNeedsWind) )
            {
                result = result*66/100;
            }

            return result;
        }

        public int getWaterGeneration(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mWaterGeneration*sizeFactor);
        }

        public int getOxygenGeneration(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mOxygenGeneration*sizeFactor);
        }

        public int getPowerStorageCapacity(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mPowerStorageCapacity*sizeFactor);
        }

        public int getWaterStorageCapacity(float sizeFactor)
        {
            return UnityEngine.Mathf.RoundToInt(mWaterStorageCapacity*sizeFactor);
        }

        public bool isBaseType()
        {
            return mBaseType;
        }

        public int getMinSize()
        {
            return mMinSize;
        }

        public int getMaxSize()
        {
            if ( mExtraSizeTech != null && TechManager.getInstance().isAcquired(mExtraSizeTech) )
            {
                return mExtraSize;
            }

            return mMaxSize;
        }

        public int getExtraSize()
        {
            return mExtraSize;
        }

        public Tech getExtraSizeTech()
        {
            return mExtraSizeTech;
        }

        public int getDefaultSize()
        {
            // Returns mMinSize, not mDefaultSize.
            return mMinSize;
        }

        public ComponentType[] getComponentTypes(int sizeIndex)
        {
            // A type either has one component list for all sizes, or one list per size index.
            if ( mComponentTypesSizes == null )
            {
                return mComponentTypes;
            }
            return mComponentTypesSizes[sizeIndex];
        }

        public ResourceAmounts getCost()
        {
            return mCost;
        }

        public bool hasFlag(int flag)
        {
            return ((mFlags & flag) != 0);
        }

        public float getHeight()
        {
            return mHeight;
        }

        protected UnityEngine.GameObject loadPrefab(int sizeIndex)
        {
            // The prefab path comes from the class name minus "ModuleType", plus the size index +
            // 1. For example, size index 0 loads a prefab named ...1.
            string moduleResource = "Prefabs/Modules/Prefab" + GetType().Name.Replace("ModuleType", string.Empty) + (sizeIndex + 1);
            UnityEngine.GameObject prefab = ResourceUtil.loadPrefab(moduleResource);

            UnityEngine.GameObject model = UnityEngine.Object.Instantiate(prefab);

            model.calculateSmoothMeshRecursive(mMeshes);

            if ( model.GetComponent<UnityEngine.Collider>() != null )
            {
                UnityEngine.Debug.LogWarning(moduleResource + " has collision in the root");
            }

            UnityEngine.GameObject group = UnityEngine.GameObject.Find(GroupName);
            if ( group == null )
            {
                group = new UnityEngine.GameObject();
                group.name = GroupName;
            }

            // Templates are grouped under one scene object and kept inactive, so clear() can
            // destroy all of them at once.
            model.transform.SetParent(group.transform, false);
            model.SetActive(false);

            return model;
        }

        protected void loadPrefabs()
        {
            // Only the minimum size is used as the "already loaded" check. All sizes from min to
            // max load together, plus the extra size when it is larger.
            if ( mModels[mMinSize] == null )
            {
                for ( int i = mMinSize; i <= mMaxSize; ++i )
                {
                    mModels[i] = loadPrefab(i);
                }
                if ( mExtraSize > mMaxSize )
                {
                    mModels[mExtraSize] = loadPrefab(mExtraSize);
                }
            }
        }

        protected UnityEngine.Texture2D loadIcon()
        {
            string iconName = "Modules/icon_" + Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            return ResourceUtil.loadIconColor(iconName);
        }

        public float getConditionDecayTime(int sizeIndex)
        {
            float result = mCondicionDecayTime;
            // Smaller buildings decay more slowly. Size index 0 takes 1.5 times as long and index
            // 1 takes 1.25 times as long; larger sizes keep the base time.
            if ( sizeIndex == 0 )
            {
                result *= 1.5f;
            }
            else if ( sizeIndex == 1 )
            {
                result *= 1.25f;
            }
            return result;
        }

        public LayoutType getLayoutType()
        {
            return mLayoutType;
        }

        public int getMaxUsers()
        {
            return mMaxUsers;
        }

        public ResourceType getRepairResource()
        {
            return mRepairResource;
        }

        public virtual ResourceAmounts calculateCost(int sizeIndex)
        {
            // A fixed cost, when set, ignores the size.
            if ( mCost != null )
            {
                return mCost;
            }

            ResourceAmounts cost = new ResourceAmounts();
            // Metal always equals the base cost for the size. Interior buildings need the same
            // amount of bioplastic too. For example, size index 2 costs 4 metal and, if interior,
            // 4 bioplastic.
            int baseCost = mBaseCosts[sizeIndex];
            cost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), baseCost);
            if ( !isExterior() )
            {
                cost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), baseCost);
            }

            return cost;
        }

        public List<UnityEngine.Vector2> getResourcePositions(int sizeIndex)
        {
            if ( mResourcePositions != null )
            {
                return mResourcePositions[sizeIndex];
            }

            return null;
        }

        public int getPrestige()
        {
            return mPrestige;
        }

        public float getRadioInterceptionChance(int sizeIndex)
        {
            if ( mRadioInterceptionChances != null )
            {
                return mRadioInterceptionChances[sizeIndex];
            }
            return 0f;
        }

        public float getDisasterInterceptionChance(int sizeIndex)
        {
            if ( mDisasterInterceptionChances != null )
            {
                return mDisasterInterceptionChances[sizeIndex];
            }
            return 0f;
        }

        protected static void addQuadrantPositions(List<UnityEngine.Vector2> positions, float x, float y)
        {
            // Mirrors one point into all four quadrants, adding 4 positions.
            positions.Add(new UnityEngine.Vector2(x, y));
            positions.Add(new UnityEngine.Vector2(x, -y));
            positions.Add(new UnityEngine.Vector2(-x, y));
            positions.Add(new UnityEngine.Vector2(-x, -y));
        }

        protected string loadName()
        {
            string name = Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            if ( !StringList.exists(name) )
            {
                UnityEngine.Debug.LogWarning("Module string not found: " + name);
            }

            return StringList.get(name);
        }

        protected string loadTooltip()
        {
            string tooltipName = "tooltip_" + Util.camelCaseToLowercase(GetType().Name.Replace("ModuleType", string.Empty));
            string tooltip = string.Empty;
            // Without a tooltip string, the dead-end note is left out as well.
            if ( StringList.exists(tooltipName) )
            {
                tooltip = StringList.get(tooltipName) + '\n';
                if ( hasFlag(FlagDeadEnd) )
                {
                    tooltip += StringList.get("tooltip_dead_end");
                }
            }
            return tooltip.Trim();
        }

        public ModuleType getRequiredModuleType()
        {
            // Throws if no required structure reference was set.
            return mRequiredStructure.get();
        }

        public float getExteriorNavRadius()
        {
            return mExteriorNavRadius;
        }

        public void initStrings()
        {
            mName = loadName();
            mTooltip = loadTooltip();
        }

        public Panel getRelatedPanel()
        {
            return mRelatedPanel;
        }

        public float getActionRadius(int sizeIndex)
        {
            if ( mActionRadius != null )
            {
                return mActionRadius[sizeIndex];
            }

            return 0f;
        }

        public int getPowerCollection(int sizeIndex)
        {
            if ( mPowerCollection != null )
            {
                return mPowerCollection[sizeIndex];
            }

            return 0;
        }
    }
}
