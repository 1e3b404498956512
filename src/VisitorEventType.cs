/*
 * Defines the kinds of visitor groups. The abstract base holds a localized description, ship type,
 * icons and rewards. Each subclass fills these in its constructor and applies its arrival state to
 * a Guest in setStatus. The base field initializers and initStrings run before a subclass
 * constructor body, so subclasses can override the defaults they set. Coins are granted through
 * setFee and prestige through setPrestige.
 */
using System;
using UnityEngine;

namespace Planetbase
{
    public abstract class VisitorEventType : Localizable
    {
        private string mVisitorDescription;

        /// <summary>
        /// Subclasses that never assign a ship type, such as VisitorEventStrandedTravellers, keep
        /// VisitorShipType.Count.
        /// </summary>
        protected VisitorShipType mShipType = VisitorShipType.Count;

        protected Texture2D[] mConditionIcons;

        protected int mPrestigeReward;

        protected int mCoinsReward;
        
        /// <summary>
        /// Defaults to the generic visitor icon; the miner, soldier and irradiated-worker types
        /// replace it with a specialization icon.
        /// </summary>
        protected Texture2D mHumanIcon = ResourceList.getInstance().Icons.Visitor;

        /// <summary>
        /// Each override sets conditions and lowers indicators by random amounts, then records the
        /// group's reward on the guest.
        /// </summary>
        public abstract void setStatus(Guest visitor);

        public VisitorEventType() : base()
        {
            initStrings();
        }

        public void initStrings()
        {
            // The key is derived from the class name: VisitorEventInjuredMiners loses its prefix
            // to become InjuredMiners, then camelCaseToLowercase turns it into injured_miners,
            // giving the key visitor_injured_miners. A subclass name without a matching key
            // therefore has no description.
            mVisitorDescription = StringList.get("visitor_" + Util.camelCaseToLowercase(GetType().Name.Replace("VisitorEvent", string.Empty)));
        }

        public string getVisitorDescription()
        {
            return mVisitorDescription;
        }

        public VisitorShipType getShipType()
        {
            return mShipType;
        }

        public Texture2D getHumanIcon()
        {
            return mHumanIcon;
        }

        public Texture2D[] getConditionIcons()
        {
            return mConditionIcons;
        }

        public int getCoinsReward()
        {
            return mCoinsReward;
        }

        public int getPrestigeReward()
        {
            return mPrestigeReward;
        }
    }

    public class VisitorEventInjuredMiners : VisitorEventType
    {
        public VisitorEventInjuredMiners() : base()
        {
            mCoinsReward = 25;
            mShipType = VisitorShipType.Civillian;
            mHumanIcon = TypeList<Specialization, SpecializationList>.find<Worker>().getIcon();
            mConditionIcons = new Texture2D[]
            {
                TypeList<ConditionType, ConditionTypeList>.find<ConditionTraumaInjuries>().getIcon()
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionTraumaInjuries>());
            // The float overload of Random.Range includes both ends, so health drops by 0.3 to
            // 0.6.
            visitor.decayIndicator(CharacterIndicator.Health, UnityEngine.Random.Range(0.3f, 0.6f));
            visitor.setFee(mCoinsReward);
        }
    }

    public class VisitorEventWoundedSoldiers : VisitorEventType
    {
        public VisitorEventWoundedSoldiers() : base()
        {
            mCoinsReward = 25;
            mShipType = VisitorShipType.Military;
            mHumanIcon = TypeList<Specialization, SpecializationList>.find<Guard>().getIcon();
            mConditionIcons = new Texture2D[]
            {
                TypeList<ConditionType, ConditionTypeList>.find<ConditionCombatWounds>().getIcon()
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.decayIndicator(CharacterIndicator.Health, UnityEngine.Random.Range(0.3f, 0.6f));
            visitor.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionCombatWounds>());
            visitor.setFee(mCoinsReward);
        }
    }

    public class VisitorEventFugitives : VisitorEventType
    {
        public VisitorEventFugitives() : base()
        {
            mShipType = VisitorShipType.Civillian;
            mCoinsReward = 20;
            // These icons show the needs that setStatus lowers; no condition icon is shown for the
            // occasional malnutrition.
            mConditionIcons = new Texture2D[]
            {
                ResourceList.getInstance().Icons.Food,
                ResourceList.getInstance().Icons.Water,
                ResourceList.getInstance().Icons.Sleep
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.decayIndicator(CharacterIndicator.Nutrition, UnityEngine.Random.Range(0.1f, 0.5f));
            visitor.decayIndicator(CharacterIndicator.Sleep, UnityEngine.Random.Range(0.3f, 0.6f));
            visitor.decayIndicator(CharacterIndicator.Hydration, UnityEngine.Random.Range(0.3f, 0.6f));
            // The integer range 0 to 4 makes malnutrition a one-in-five outcome.
            if (UnityEngine.Random.Range(0, 5) == 0)
            {
                visitor.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionMalnutrition>());
            }
            visitor.setFee(mCoinsReward);
        }
    }

    public class VisitorEventStrandedTravellers : VisitorEventType
    {
        public VisitorEventStrandedTravellers() : base()
        {
            // This is the only type shown that rewards prestige instead of coins; mCoinsReward
            // stays 0.
            mPrestigeReward = 1;
            mConditionIcons = new Texture2D[]
            {
                ResourceList.getInstance().Icons.Food,
                ResourceList.getInstance().Icons.Water,
                ResourceList.getInstance().Icons.Morale,
                ResourceList.getInstance().Icons.Sleep
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.decayIndicator(CharacterIndicator.Nutrition, UnityEngine.Random.Range(0.1f, 0.5f));
            visitor.decayIndicator(CharacterIndicator.Sleep, UnityEngine.Random.Range(0.3f, 0.6f));
            visitor.decayIndicator(CharacterIndicator.Hydration, UnityEngine.Random.Range(0.3f, 0.6f));
            visitor.decayIndicator(CharacterIndicator.Morale, UnityEngine.Random.Range(0.3f, 0.6f));
            // This is the only override shown that grants prestige rather than a fee.
            visitor.setPrestige(mPrestigeReward);
        }
    }

    public class VisitorEventIrradiatedWorkers : VisitorEventType
    {
        public VisitorEventIrradiatedWorkers() : base()
        {
            mCoinsReward = 20;
            mShipType = VisitorShipType.Civillian;
            mHumanIcon = TypeList<Specialization, SpecializationList>.find<Worker>().getIcon();
            mConditionIcons = new Texture2D[]
            {
                TypeList<ConditionType, ConditionTypeList>.find<ConditionRadiation>().getIcon()
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionRadiation>());
            // Health loss is lighter than for the injured types, at 0 to 0.2, because the
            // radiation condition carries the main effect.
            visitor.decayIndicator(CharacterIndicator.Health, UnityEngine.Random.Range(0.0f, 0.2f));
            visitor.setFee(mCoinsReward);
        }
    }
}
