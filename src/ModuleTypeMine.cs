/*
 * Configures the exterior mine, a fixed size of 1, which allows at most three users and requires a
 * solar panel.
 */
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeMine
      : ModuleType
  {
    public ModuleTypeMine()
    {
      this.mPowerGeneration = -3000;
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 1;
      this.mMaxSize = 1;
      this.mMaxUsers = 3;
      this.mFlags = 1048850;
      this.mRequiredStructure.set<ModuleTypeSolarPanel>();
      // The navigation radius is half the entry at index 2 of Module.ValidSizes.
      this.mExteriorNavRadius = Module.ValidSizes[2] * 0.5f;
      this.initStrings();
    }
  }
}
