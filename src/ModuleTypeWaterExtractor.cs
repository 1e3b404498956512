/*
 * Configures the exterior water extractor, sizes 0 to 1, with water generation 5000.
 */
namespace Planetbase
{
  public class ModuleTypeWaterExtractor
      : ModuleType
  {
    public ModuleTypeWaterExtractor()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -2000;
      this.mExterior = true;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      // Size 2 is paired with the super extractor tech, and the water tank requires this type.
      this.mExtraSize = 2;
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechSuperExtractor>();
      this.mHeight = 1f;
      this.mWaterGeneration = 5000;
      this.mExteriorNavRadius = 3f;
      this.initStrings();
    }
  }
}
