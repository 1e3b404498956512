/*
 * Defines a medicinal plant pad directly on ComponentType, repeating the pad base settings for
 * period, decay, repair time, biologist operator, height and auto-anchoring, but with a white
 * icon.
 */
using UnityEngine;

namespace Planetbase
{
	public class MedicinalPad : ComponentType
	{
		public MedicinalPad()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			this.addResourceProduction<MedicinalPlants>(ResourceSubtype.None);
			mResourceProductionPeriod = 540.0f;	// 60 * 9
			// Resolves to PrefabPadMedicinal, since removing Pad from MedicinalPad leaves
			// Medicinal.
			mPrefabName = "PrefabPad" + GetType().Name.Replace("Pad", string.Empty);
			addUsageAnimation(CharacterAnimationType.WorkPadHigh);
			addUsageAnimation(CharacterAnimationType.TakeNotes, CharacterProp.Pad);

			mConditionDecayTime = 720.0f;	// 60 * 12
			mPowerGeneration = -500;
			mWaterGeneration = -250;
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Biologist>();
			mRadius = 0.875f;
			mIcon = loadIcon(Color.white);
			mHeight = 1.0f;
			mFlags |= ComponentType.FlagAutoAnchor;
			mRepairTime = 180.0f;

			initStrings();
		}
	}
}
