/*
 * Builds the module type registry by constructing and adding 31 module types in a fixed order.
 */
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeList
      : TypeList<ModuleType, ModuleTypeList>
  {
    public ModuleTypeList()
    {
      // Any existing scene object named "ModuleTypes" is found and destroyed first. Find returns
      // null when no active object has that name, and Destroy only takes effect at the end of the
      // current frame.
      GameObject gameObject = GameObject.Find("ModuleTypes");
      if (gameObject != null)
      {
        UnityEngine.Object.Destroy(gameObject);
      }
      // Each constructor below fills in one type's settings and calls initStrings before it is
      // added.
      this.add(new ModuleTypeAirlock());
      this.add(new ModuleTypeOxygenGenerator());
      this.add(new ModuleTypeCanteen());
      this.add(new ModuleTypeDorm());
      this.add(new ModuleTypeCabin());
      this.add(new ModuleTypeBioDome());
      this.add(new ModuleTypeProcessingPlant());
      this.add(new ModuleTypeFactory());
      this.add(new ModuleTypeMultiDome());
      this.add(new ModuleTypeBar());
      this.add(new ModuleTypeStorage());
      this.add(new ModuleTypeSickBay());
      this.add(new ModuleTypeLab());
      this.add(new ModuleTypeRoboticsFacility());
      this.add(new ModuleTypeControlCenter());
      this.add(new ModuleTypeBasePad());
      this.add(new ModuleTypeSolarPanel());
      this.add(new ModuleTypeWindTurbine());
      this.add(new ModuleTypePowerCollector());
      this.add(new ModuleTypeWaterExtractor());
      this.add(new ModuleTypeWaterTank());
      this.add(new ModuleTypeMine());
      this.add(new ModuleTypeLandingPad());
      this.add(new ModuleTypeStarport());
      this.add(new ModuleTypeRadioAntenna());
      this.add(new ModuleTypeTelescope());
      this.add(new ModuleTypeAntiMeteorLaser());
      this.add(new ModuleTypeLightningRod());
      this.add(new ModuleTypeSignpost());
      this.add(new ModuleTypePyramid());
      this.add(new ModuleTypeMonolith());
    }
  }
}
