/*
 * Configures the exterior radio antenna, sizes 1 to 2, which requires a control center.
 */
namespace Planetbase
{
  public class ModuleTypeRadioAntenna
      : ModuleType
  {
    public ModuleTypeRadioAntenna()
    {
      this.mPowerGeneration = -1000;
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mHeight = 2f;
      // There are three entries for sizes 0 to 2, and size 0 has zero chance.
      this.mRadioInterceptionChances = new float[3]
      {
        0.0f,
        0.3f,
        0.5f
      };
      // The |= merges these bits into the existing flags.
      this.mFlags |= 786432;
      this.mExteriorNavRadius = 4f;
      this.mRequiredStructure.set<ModuleTypeControlCenter>();
      this.initStrings();
    }
  }
}
