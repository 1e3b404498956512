/*
 * Provides two abstract pad bases, one for plain vegetable crops and one for crops that also yield
 * starch, each setting the shared pad cost, timers, biologist operator, height, radius and
 * auto-anchor flag. They differ in icon tint, taken from the vegetables or the starch resource,
 * and in their prefab prefix.
 */
using UnityEngine;

namespace Planetbase
{
	public abstract class VegetablePad : ComponentType
	{
		public const float Radius = 0.875f;

		public VegetablePad()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(ResourceTypeList.BioplasticInstance, 1);
			mResourceProductionPeriod = 540.0f;	// 60 * 9
			// GetType returns the concrete subclass even in this base constructor, so TomatoPad
			// resolves to PrefabPadTomato.
			mPrefabName = "PrefabPad" + GetType().Name.Replace("Pad", string.Empty);

			mConditionDecayTime = 720.0f;	// 60 * 12
			mPowerGeneration = -500;
			mWaterGeneration = -250;
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Biologist>();
			mRadius = Radius;
			mIcon = loadIcon(TypeList<ResourceType, ResourceTypeList>.find<Vegetables>().getStatsColor());
			mHeight = 1.0f;
			mFlags |= ComponentType.FlagAutoAnchor;
			mTooltip = StringList.get("tooltip_vegetable_pad") + "\n";
			mRepairTime = 180.0f;

			// Runs before the subclass constructor body sets its flags and production, so
			// subclasses call initStrings again afterwards.
			initStrings();
		}
	}

	public abstract class VegetablePadStarchy : ComponentType
	{
		public VegetablePadStarchy()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			mResourceProductionPeriod = 540.0f;	// 60 * 9
			mConditionDecayTime = 720.0f;	// 60 * 12
			mPowerGeneration = -500;
			mWaterGeneration = -250;
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Biologist>();
			mRadius = 0.875f;
			mIcon = loadIcon(TypeList<ResourceType, ResourceTypeList>.find<Starch>().getStatsColor());
			// Example: MaizePad becomes PrefabPadStarchyMaize.
			mPrefabName = "PrefabPadStarchy" + GetType().Name.Replace("Pad", string.Empty);
			mHeight = 1.0f;
			mFlags |= ComponentType.FlagAutoAnchor;
			mTooltip = StringList.get("tooltip_vegetable_pad") + "\n";
			mRepairTime = 180.0f;

			initStrings();
		}
	}
}
