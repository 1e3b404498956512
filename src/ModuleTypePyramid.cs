/*
 * Configures the pyramid, an exterior size 4 structure with prestige 30.
 */
namespace Planetbase
{
  public class ModuleTypePyramid
      : ModuleType
  {
    public ModuleTypePyramid()
    {
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 4;
      this.mMaxSize = 4;
      this.mHeight = 4f;
      this.mPrestige = 30;
      this.mCost = new ResourceAmounts((string) null);
      // The build cost is 20 Bioplastic and 10 Metal.
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 20);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 10);
      this.mRequiredStructure.set<ModuleTypeSolarPanel>();
      // The |= adds the light-at-night flag to whatever flags are already set, rather than
      // replacing them.
      this.mFlags |= ModuleType.FlagLightAtNight;
      // The navigation radius is half the entry at index 3 of Module.ValidSizes.
      this.mExteriorNavRadius = Module.ValidSizes[3] * 0.5f;
      this.mRequiredStructure.set<ModuleTypeSignpost>();
      this.initStrings();
    }
  }
}
