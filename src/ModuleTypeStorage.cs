/*
 * Configures storage, sizes 1 to 3, with a circular layout and requiring an oxygen generator.
 */
namespace Planetbase
{
  public class ModuleTypeStorage
      : ModuleType
  {
    public ModuleTypeStorage()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 3;
      this.mExtraSize = 4;
      // Size 4 is paired with the massive storage tech.
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechMassiveStorage>();
      this.mFlags = 56;
      this.mLayoutType = ModuleType.LayoutType.Circular;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      this.initStrings();
    }
  }
}
