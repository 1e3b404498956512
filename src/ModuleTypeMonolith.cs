/*
 * Configures the monolith, an exterior size 2 structure that gives prestige 60 and requires the
 * pyramid.
 */
namespace Planetbase
{
  public class ModuleTypeMonolith
      : ModuleType
  {
    public ModuleTypeMonolith()
    {
      this.mIcon = loadIcon();
      this.mExterior = true;
      this.mMinSize = 2;
      this.mMaxSize = 2;
      this.mHeight = 4f;
      this.mPrestige = 60;
      // The build cost is 10 Bioplastic, 30 Metal and 10 Semiconductors.
      this.mCost = new ResourceAmounts((string) null);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Bioplastic>(), 10);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Metal>(), 30);
      this.mCost.add(TypeList<ResourceType, ResourceTypeList>.find<Semiconductors>(), 10);
      this.mRequiredStructure.set<ModuleTypePyramid>();
      this.initStrings();
    }
  }
}
