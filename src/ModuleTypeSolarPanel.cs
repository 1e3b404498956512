/*
 * Configures the exterior solar panel, sizes 1 to 3, with size 4 paired with the colossal panel
 * tech.
 */
namespace Planetbase
{
  public class ModuleTypeSolarPanel
      : ModuleType
  {
    public ModuleTypeSolarPanel()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = 20000;
      this.mExterior = true;
      this.mMinSize = 1;
      this.mMaxSize = 3;
      this.mExtraSize = 4;
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechColossalPanel>();
      this.mHeight = 1.5f;
      // Its condition decays over 2400, and Spares is its repair resource, the same as for the
      // wind turbine.
      this.mCondicionDecayTime = 2400f;
      this.mFlags = ModuleType.FlagNeedsLight;
      this.mRepairResource = TypeList<ResourceType, ResourceTypeList>.find<Spares>();
      this.mExteriorNavRadius = 2f;
      this.initStrings();
    }
  }
}
