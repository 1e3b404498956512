/*
 * Defines a wall-mounted vitromeat synthesizer that can be disabled, run by a biologist, producing
 * chicken, beef and pork entries with a 210 period, storing its production and needing
 * maintenance.
 */
using UnityEngine;

namespace Planetbase
{
	public class TissueSynthesizer : ComponentType
	{
		public TissueSynthesizer()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			// No consumption is added, so isTransformer is false despite the embedded count of
			// three, while isProducer is true.
			this.addResourceProduction<Vitromeat>(ResourceSubtype.Chicken);
			this.addResourceProduction<Vitromeat>(ResourceSubtype.Beef);
			this.addResourceProduction<Vitromeat>(ResourceSubtype.Pork);

			mResourceProductionPeriod = 210.0f;	// 60 * 3.5
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Biologist>();
			mEmbeddedResourceCount = 3;
			mConditionDecayTime = 720.0f;	// 60 * 12
			mPowerGeneration = -500;
			mWaterGeneration = -250;
			mIcon = loadIcon();
			addUsageAnimation(CharacterAnimationType.WorkStanding);
			mFlags |= ComponentType.FlagCanBeDisabled | ComponentType.FlagWallComponent | ComponentType.FlagAlternativeProduction | ComponentType.FlagStoreProduction;
			mRadius = 0.8f;
			mWallSeparation = 0.6f;
			mRepairTime = 180.0f;

			initStrings();
		}
	}
}
