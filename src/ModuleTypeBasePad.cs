/*
 * Configures the base pad as an exterior base type with zero height and size 0.
 */
namespace Planetbase
{
  public class ModuleTypeBasePad
      : ModuleType
  {
    public ModuleTypeBasePad()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -250;
      this.mBaseType = true;
      this.mExterior = true;
      this.mHeight = 0.0f;
      this.mMaxSize = 0;
      this.mMinSize = 0;
      this.initStrings();
    }
  }
}
