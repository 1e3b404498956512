/*
 * Configures the processing plant, sizes 1 to 2, with a cross layout and bioplastic and metal
 * processors.
 */
namespace Planetbase
{
  public class ModuleTypeProcessingPlant
      : ModuleType
  {
    public ModuleTypeProcessingPlant()
    {
      this.mComponentTypes = new ComponentType[2]
      {
        TypeList<ComponentType, ComponentTypeList>.find<BioplasticProcessor>(),
        TypeList<ComponentType, ComponentTypeList>.find<MetalProcessor>()
      };
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mFlags = 1058864;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      // The factory requires this type in turn.
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}
