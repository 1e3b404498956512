/*
 * Configures the exterior water tank, sizes 0 to 1, with a water storage capacity of 400000,
 * requiring a water extractor.
 */
namespace Planetbase
{
  public class ModuleTypeWaterTank
      : ModuleType
  {
    public ModuleTypeWaterTank()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mExterior = true;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mHeight = 1f;
      this.mWaterStorageCapacity = 400000;
      this.mRequiredStructure.set<ModuleTypeWaterExtractor>();
      this.mExteriorNavRadius = 3f;
      this.initStrings();
    }
  }
}
