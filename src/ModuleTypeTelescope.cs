/*
 * Configures the exterior telescope, sizes 1 to 2, which requires a control center.
 */
namespace Planetbase
{
  public class ModuleTypeTelescope
      : ModuleType
  {
    public ModuleTypeTelescope()
    {
      this.mPowerGeneration = -1000;
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 1;
      this.mMaxSize = 2;
      this.mHeight = 1.5f;
      // There are three entries for sizes 0 to 2, rising from 0.4 at size 1 to 0.6 at size 2.
      this.mDisasterInterceptionChances = new float[3]
      {
        0.0f,
        0.4f,
        0.6f
      };
      // The |= merges these bits into the existing flags.
      this.mFlags |= 9175040;
      this.mExteriorNavRadius = 6f;
      this.mRequiredStructure.set<ModuleTypeControlCenter>();
      this.initStrings();
    }
  }
}
