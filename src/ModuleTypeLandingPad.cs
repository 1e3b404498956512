/*
 * Configures the exterior landing pad with a fixed size of 2 and zero height, requiring a solar
 * panel.
 */
namespace Planetbase
{
  public class ModuleTypeLandingPad
      : ModuleType
  {
    public ModuleTypeLandingPad()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -2000;
      this.mExterior = true;
      this.mMinSize = 2;
      this.mMaxSize = 2;
      this.mFlags = 4097;
      this.mHeight = 0.0f;
      this.mRequiredStructure.set<ModuleTypeSolarPanel>();
      this.initStrings();
      this.mRelatedPanel = ModuleType.Panel.LandingPermissions;
    }
  }
}
