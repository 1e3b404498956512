/*
 * Configures the factory, sizes 1 to 2, with a cross layout and spares, semiconductor and arms
 * workshops.
 */
namespace Planetbase
{
  public class ModuleTypeFactory
      : ModuleType
  {
    public ModuleTypeFactory()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -2000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      this.mComponentTypes = new ComponentType[3]
      {
        TypeList<ComponentType, ComponentTypeList>.find<SparesWorkshop>(),
        TypeList<ComponentType, ComponentTypeList>.find<SemiconductorFoundry>(),
        TypeList<ComponentType, ComponentTypeList>.find<ArmsWorkshop>()
      };
      this.mFlags = 1058864;
      // A processing plant is required, and the robotics facility in turn requires this type.
      this.mRequiredStructure.set<ModuleTypeProcessingPlant>();
      this.initStrings();
      this.mRelatedPanel = ModuleType.Panel.ManufacturingLimits;
    }
  }
}
