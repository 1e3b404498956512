/*
 * Configures the exterior anti-meteor laser type, which needs a telescope and can only be size 1.
 */
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeAntiMeteorLaser
      : ModuleType
  {
    public ModuleTypeAntiMeteorLaser()
    {
      this.mPowerGeneration = -3000;
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 1;
      this.mMaxSize = 1;
      this.mHeight = 2f;
      // This type has an explicit build cost: 5 Metal, 2 Bioplastic and 2 Semiconductors.
      this.mCost = new ResourceAmounts((string) null);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 5);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 2);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Semiconductors>(), 2);
      this.mRequiredStructure.set<ModuleTypeTelescope>();
      this.mFlags = ModuleType.FlagAntiMeteorLaser;
      // The two entries cover sizes 0 and 1, and 180 is the value at the only allowed size.
      this.mActionRadius = new float[2]{ 0.0f, 180f };
      this.initStrings();
    }
  }
}
