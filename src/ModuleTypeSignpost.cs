/*
 * Configures the exterior signpost, sizes 0 to 1, with prestige 5 and requiring a solar panel.
 */
namespace Planetbase
{
  public class ModuleTypeSignpost
      : ModuleType
  {
    public ModuleTypeSignpost()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mExterior = true;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mHeight = 4f;
      this.mPrestige = 5;
      // The pyramid requires this type.
      this.mRequiredStructure.set<ModuleTypeSolarPanel>();
      this.initStrings();
    }
  }
}
