/*
 * Configures the exterior power collector, sizes 0 to 2, with a storage capacity of 5000000.
 */
namespace Planetbase
{
  public class ModuleTypePowerCollector
      : ModuleType
  {
    public ModuleTypePowerCollector()
    {
      this.mIcon = loadIcon();
      this.mMinSize = 0;
      this.mMaxSize = 2;
      // Size 3 is paired with the mega collector tech.
      this.mExtraSize = 3;
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechMegaCollector>();
      this.mPowerStorageCapacity = 5000000;
      this.mExterior = true;
      this.mHeight = 1.5f;
      this.mExteriorNavRadius = 3f;
      this.initStrings();
    }
  }
}
