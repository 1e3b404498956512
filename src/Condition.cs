/*
 * Tracks a medical condition on a character. ConditionType and its subclasses hold the fixed rules
 * for each kind. Condition holds one case's running timers. A case created from a type may get a
 * random duration within the type's range; update advances the timers and reports when that
 * duration has passed. Flags form a bitmask that is checked through hasFlag. Serialization writes
 * the type's class name, and loading maps it back through the condition type list.
 */
using System.Xml;

using UnityEngine;

namespace Planetbase
{
    public class Condition
    {
        //
        // Members
        //
        float mConditionTime;
        float mTime;
        float mContagionTime;
        ConditionType mConditionType;

        //
        // Constructors
        //
        Condition()
        {
        }

        public static Condition create(ConditionType conditionType)
        {
            Condition condition = new Condition();
            condition.mConditionType = conditionType;
            // Types with both min and max time at 0, such as trauma injuries, keep a duration of 0
            // and never expire by time. Flu, for example, draws a duration between 240 and 360.
            if (conditionType.getMinTime() > 0f || conditionType.getMaxTime() > 0f)
            {
                condition.mConditionTime = Random.Range(conditionType.getMinTime(), conditionType.getMaxTime());
            }
            return condition;
        }

        public static Condition create(XmlNode xmlNode)
        {
            Condition condition = new Condition();
            condition.deserialize(xmlNode);
            return condition;
        }

        //
        // Accessors
        //
        public ConditionType getConditionType()
        {
            return mConditionType;
        }

        //
        // Serialization
        //

        public void serialize(XmlNode parent, string name)
        {
            XmlNode node = Serialization.createNode(parent, name, mConditionType.GetType().Name);
            Serialization.serializeFloat(node, "time", mTime);
            Serialization.serializeFloat(node, "condition-time", mConditionTime);
            Serialization.serializeFloat(node, "contagion-time", mContagionTime);
        }

        void deserialize(XmlNode node)
        {
            mConditionType = TypeList<ConditionType, ConditionTypeList>.find(Serialization.deserializeType(node));
            mTime = Serialization.deserializeFloat(node["time"]);
            mConditionTime = Serialization.deserializeFloat(node["condition-time"]);
            mContagionTime = Serialization.deserializeFloat(node["contagion-time"]);
        }

        //
        // Methods
        //
        public string getDescription()
        {
            return "Condition: " + mTime.ToString("n2") + "s, Contagion: " + mContagionTime.ToString("n2") + "s";
        }

        public bool update(float timeStep)
        {
            mTime += timeStep;
            mContagionTime += timeStep;

            if (mConditionTime > 0f)
            {
                // Strictly greater, so the case ends on the first update after the elapsed time
                // passes the duration.
                return mTime > mConditionTime;
            }

            return false;
        }

        public float getContagionTime()
        {
            return mContagionTime;
        }

        public void resetContagionTime()
        {
            // Subtracts 30 instead of zeroing, so time beyond the threshold carries over; 35
            // becomes 5.
            mContagionTime -= 30f;
        }

        public bool hasFlag(int flag)
        {
            return mConditionType.hasFlag(flag);
        }
    }

    /// <summary>
    /// Shared settings for one kind of condition. Each subclass sets its values in its constructor.
    /// </summary>
    public class ConditionType : Localizable
    {
        //
        // Constants
        //
        public const int FlagContagious = 1;
        /// <summary>
        /// Bit values meant to be ORed into mFlags, as combat wounds do with 2 | 4.
        /// </summary>
        public const int FlagRequiresTratment = 2;
        public const int FlagRecoverWhenHealthy = 4;

        //
        // Members
        //
        protected Sign.Severity mSeverity = Sign.Severity.High;
        protected DescriptionItem mDescriptionItem;
        protected Texture2D mIcon;
        protected Texture2D mWarningSign;
        protected string mName;
        protected int mFlags;
        protected float mHealthDecayTime;
        protected float mMinTime;
        protected float mMaxTime;
        /// <summary>
        /// Defaults to 1, meaning full recovery is possible; malnutrition lowers it to 0.666.
        /// </summary>
        protected float mHealthCap = 1f; // Maximum health, if the condition cannot be completely cured (e.g.: malnutrition).

        //
        // Constructors
        //
        public ConditionType()
        {
            // The icon and warning sign paths come from the class name with "Condition" removed,
            // converted by camelCaseToLowercase, so each subclass name must match its asset names.
            string name = Util.camelCaseToLowercase(GetType().Name.Replace("Condition", string.Empty));
            mIcon = ResourceUtil.loadIconColor("Conditions/icon_" + name, Color.red);
            mWarningSign = ResourceList.loadTexture("Textures/WarningSigns/warning_" + name);

            // Strings are built after mIcon is loaded, because the description item uses that
            // icon.
            initStrings();
        }

        //
        // Methods
        //
        public void initStrings()
        {
            string name = Util.camelCaseToLowercase(GetType().Name.Replace("Condition", string.Empty));
            mName = StringList.get("condition_" + name);
            string description = mName;

            string tooltip = "tooltip_condition_" + name;
            // The tooltip is optional; without it the description is just the name.
            if (StringList.exists(tooltip))
            {
                description += ": " + StringList.get(tooltip);
            }

            mDescriptionItem = new DescriptionItem(string.Empty, mIcon, description);
        }

        public bool hasFlag(int flag)
        {
            // True if any bit of flag is set, so passing several bits together tests for any of
            // them, not all.
            return (mFlags & flag) != 0;
        }

        //
        // Accessors
        //
        public string getName()
        {
            return mName;
        }

        public Texture2D getIcon()
        {
            return mIcon;
        }

        public Texture2D getWarningSign()
        {
            return mWarningSign;
        }

        public DescriptionItem getDescriptionItem()
        {
            return mDescriptionItem;
        }

        public float getMinTime()
        {
            return mMinTime;
        }

        public float getMaxTime()
        {
            return mMaxTime;
        }

        public float getHealthDecayTime()
        {
            return mHealthDecayTime;
        }

        public float getHealthCap()
        {
            return mHealthCap;
        }

        public Sign.Severity getSeverity()
        {
            return mSeverity;
        }
    }

    public class ConditionFlu : ConditionType
    {
        public ConditionFlu()
        {
            mSeverity = Sign.Severity.Low;
            mFlags = FlagContagious;
            mHealthDecayTime = 600f;
            mMinTime = 240f;
            mMaxTime = 360f;
        }
    }

    public class ConditionTraumaInjuries : ConditionType
    {
        public ConditionTraumaInjuries()
        {
            mFlags = FlagRequiresTratment;
        }
    }

    public class ConditionMalnutrition : ConditionType
    {
        public ConditionMalnutrition()
        {
            mFlags = FlagRequiresTratment;
            mHealthCap = 0.666f;
        }
    }

    public class ConditionRadiation : ConditionType
    {
        public ConditionRadiation()
        {
            mFlags = FlagRequiresTratment;
            mHealthDecayTime = 300f;
            mMinTime = 180f;
            mMaxTime = 480f;
        }
    }

    public class ConditionCombatWounds : ConditionType
    {
        public ConditionCombatWounds()
        {
            mFlags = FlagRequiresTratment | FlagRecoverWhenHealthy;
            mHealthDecayTime = 900f;
        }
    }
}
