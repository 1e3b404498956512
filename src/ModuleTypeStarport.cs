/*
 * Configures the exterior starport, a fixed size of 4 with zero height, which requires a landing
 * pad.
 */
namespace Planetbase
{
  public class ModuleTypeStarport
      : ModuleType
  {
    public ModuleTypeStarport()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -6000;
      this.mExterior = true;
      this.mMinSize = 4;
      this.mMaxSize = 4;
      this.mFlags = 20480;
      this.mHeight = 0.0f;
      this.mRequiredStructure.set<ModuleTypeLandingPad>();
      this.initStrings();
      // It shares the landing permissions panel with the landing pad.
      this.mRelatedPanel = ModuleType.Panel.LandingPermissions;
    }
  }
}
