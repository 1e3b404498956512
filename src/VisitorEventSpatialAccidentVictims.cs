/*
 * Defines a civilian visitor event whose guests land with trauma injuries and lowered health and
 * morale, each owing a 20-coin fee.
 */
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Survivors of an accident in space: injured and shaken.
    /// </summary>
    public class VisitorEventSpatialAccidentVictims : VisitorEventType
    {
        public VisitorEventSpatialAccidentVictims() : base()
        {
            mCoinsReward = 20;
            mShipType = VisitorShipType.Civillian;
            mConditionIcons = new Texture2D[]
            {
                TypeList<ConditionType, ConditionTypeList>.find<ConditionTraumaInjuries>().getIcon(),
                ResourceList.getInstance().Icons.Morale
            };
        }

        public override void setStatus(Guest visitor)
        {
            visitor.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionTraumaInjuries>());
            // Health decays by a random 0.2 to 0.5 and morale by 0.3 to 0.6, so each visitor
            // arrives differently hurt.
            visitor.decayIndicator(CharacterIndicator.Health, UnityEngine.Random.Range(0.2f, 0.5f));
            visitor.decayIndicator(CharacterIndicator.Morale, UnityEngine.Random.Range(0.3f, 0.6f));
            // The colony receives this fee only when the visitor returns alive and free of any
            // condition.
            visitor.setFee(mCoinsReward);
        }
    }
}
