/*
 * Configures the control center as a base type, sizes 1 to 2, holding security, radio, telescope
 * consoles and an armory.
 */
namespace Planetbase
{
  public class ModuleTypeControlCenter
      : ModuleType
  {
    public ModuleTypeControlCenter()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mBaseType = true;
      this.mFlags = 1050672;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mComponentTypes = new ComponentType[4]
      {
        TypeList<ComponentType, ComponentTypeList>.find<SecurityConsole>(),
        TypeList<ComponentType, ComponentTypeList>.find<RadioConsole>(),
        TypeList<ComponentType, ComponentTypeList>.find<TelescopeConsole>(),
        TypeList<ComponentType, ComponentTypeList>.find<Armory>()
      };
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
      // The related panel is assigned after initStrings, as the factory and lab also do.
      this.mRelatedPanel = ModuleType.Panel.SecurityControls;
    }
  }
}
