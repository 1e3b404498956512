/*
 * Configures the oxygen generator dome, sizes 0 to 1, with a circular layout and an oxygen
 * generation of 20.
 */
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeOxygenGenerator
      : ModuleType
  {
    public ModuleTypeOxygenGenerator()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      // Both power and water generation are negative here.
      this.mWaterGeneration = -1000;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mOxygenGeneration = 20;
      this.mFlags = ModuleType.FlagDome;
      this.mLayoutType = ModuleType.LayoutType.Circular;
      this.initStrings();
    }
  }
}
