/*
 * Configures the exterior lightning rod, sizes 0 to 1.
 */
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeLightningRod
      : ModuleType
  {
    public ModuleTypeLightningRod()
    {
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 0;
      this.mMaxSize = 1;
      this.mHeight = 3f;
      this.mFlags = ModuleType.FlagLightningRod;
      // Each of these three arrays has two entries, one for size 0 and one for size 1.
      this.mActionRadius = new float[2]{ 50f, 75f };
      this.mBaseCosts = new int[2]{ 2, 5 };
      this.mPowerCollection = new int[2]
      {
        3000000,
        5000000
      };
      this.initStrings();
    }
  }
}
