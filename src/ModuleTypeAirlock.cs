/*
 * Sets the airlock type's icon, power generation of -1000, sizes of 0 to 0, flags and strings.
 */
namespace Planetbase
{
  public class ModuleTypeAirlock
      : ModuleType
  {
    public ModuleTypeAirlock()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 0;
      this.mMaxSize = 0;
      this.mFlags = 33812;
      this.initStrings();
    }
  }
}
