/*
 * Defines a wall-mounted workbench that needs a medic operator and consumes medicinal plants and
 * bioplastic to make medical supplies with a 180 period, two embedded resources and stored
 * production.
 */
using UnityEngine;

namespace Planetbase
{
	public class Workbench : ComponentType
	{
		public Workbench()
		{
			mConstructionCosts = new ResourceAmounts();
			mConstructionCosts.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 1);
			mResourceConsumption = new System.Collections.Generic.List<ResourceType>();
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<MedicinalPlants>());
			// Bioplastic is both the construction cost and a consumed input, held in separate
			// fields.
			mResourceConsumption.Add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>());
			this.addResourceProduction<MedicalSupplies>(ResourceSubtype.None);

			mResourceProductionPeriod = 180.0f;	// 60 * 3 * 1
			mEmbeddedResourceCount = 2;
			mOperatorSpecialization = TypeList<Specialization, SpecializationList>.find<Medic>();

			mIcon = loadIcon();
			addUsageAnimation(CharacterAnimationType.WorkSeated);
			mFlags |= ComponentType.FlagCanBeDisabled | ComponentType.FlagRequiresOperator | ComponentType.FlagWallComponent | ComponentType.FlagStoreProduction;
			mRadius = 1.25f;

			initStrings();
		}
	}
}
