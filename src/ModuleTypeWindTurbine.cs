/*
 * Configures the exterior wind turbine, sizes 0 to 2, with size 3 paired with the goliath turbine
 * tech.
 */
namespace Planetbase
{
  public class ModuleTypeWindTurbine
      : ModuleType
  {
    public ModuleTypeWindTurbine()
    {
      this.mIcon = loadIcon();
      this.mPowerGeneration = 20000;
      this.mExterior = true;
      this.mMinSize = 0;
      this.mMaxSize = 2;
      this.mExtraSize = 3;
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechGoliathTurbine>();
      this.mHeight = 2f;
      // Its decay time of 3300 is longer than the solar panel's 2400, and it is repaired with
      // Spares.
      this.mCondicionDecayTime = 3300f;
      this.mFlags = 65600;
      this.mRepairResource = TypeList<ResourceType, ResourceTypeList>.find<Spares>();
      this.mRequiredStructure.set<ModuleTypeSolarPanel>();
      this.mExteriorNavRadius = 2f;
      this.initStrings();
    }
  }
}
