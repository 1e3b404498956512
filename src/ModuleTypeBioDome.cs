/*
 * Configures the bio dome, sizes 1 to 3 plus size 4 paired with the farm dome tech, with fifteen
 * crop and tree component types. The constructor also builds a list of resource positions for each
 * size from layout constants, and each addQuadrantPositions call adds one (x, y) offset pair. It
 * sets a base cost for each size and requires an oxygen generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
  public class ModuleTypeBioDome
      : ModuleType
  {
    public ModuleTypeBioDome()
    {
      this.mComponentTypes = new ComponentType[15]
      {
        TypeList<ComponentType, ComponentTypeList>.find<PeaPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<RicePad>(),
        TypeList<ComponentType, ComponentTypeList>.find<PotatoPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<WheatPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<MaizePad>(),
        TypeList<ComponentType, ComponentTypeList>.find<TomatoPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<LettucePad>(),
        TypeList<ComponentType, ComponentTypeList>.find<OnionPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<RadishPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<MushroomPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<MedicinalPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<PineTree>(),
        TypeList<ComponentType, ComponentTypeList>.find<OakTree>(),
        TypeList<ComponentType, ComponentTypeList>.find<GmTomatoPad>(),
        TypeList<ComponentType, ComponentTypeList>.find<GmOnionPad>()
      };
      this.mIcon = loadIcon();
      this.mPowerGeneration = -1000;
      this.mMinSize = 1;
      this.mMaxSize = 3;
      this.mExtraSize = 4;
      this.mExtraSizeTech = TypeList<Tech, TechList>.find<TechFarmDome>();
      this.mFlags = 1058864;
      this.mLayoutType = ModuleType.LayoutType.Cross;
      // Layout constants; the inner offset is measured from the centre.
      float padSpan = 2f;
      float rowStep = 1f;
      float innerOffset = 1.25f;
      // firstRow = 1.25 + 2 = 3.25, the first row just past the inner pads.
      float firstRow = innerOffset + padSpan;
      // There are five slots, and index 0 is left null. Sizes 1 to 4 each get their own list,
      // built separately rather than added onto the smaller size.
      this.mResourcePositions = new List<Vector2>[5];
      // Size 1 uses (1.25, 3.25) and its mirror (3.25, 1.25).
      List<Vector2> size1Positions = new List<Vector2>();
      ModuleType.addQuadrantPositions(size1Positions, innerOffset, firstRow);
      ModuleType.addQuadrantPositions(size1Positions, firstRow, innerOffset);
      this.mResourcePositions[1] = size1Positions;
      // Size 2 uses (3.25, 3.25), (3.25, 4.25) and (4.25, 3.25), since firstRow + rowStep = 4.25.
      List<Vector2> size2Positions = new List<Vector2>();
      ModuleType.addQuadrantPositions(size2Positions, firstRow, firstRow);
      ModuleType.addQuadrantPositions(size2Positions, firstRow, firstRow + rowStep);
      ModuleType.addQuadrantPositions(size2Positions, firstRow + rowStep, firstRow);
      this.mResourcePositions[2] = size2Positions;
      List<Vector2> size3Positions = new List<Vector2>();
      // outerRow = 3.25 + 2 + 0.1 = 5.35; the extra 0.1 keeps the outer ring clear of the pads.
      float outerRow = firstRow + padSpan + 0.1f;
      // Size 3 pairs firstRow 3.25 and 4.25 with outerRow 5.35, in both orders, which gives four
      // pairs.
      ModuleType.addQuadrantPositions(size3Positions, firstRow, outerRow);
      ModuleType.addQuadrantPositions(size3Positions, firstRow + rowStep, outerRow);
      ModuleType.addQuadrantPositions(size3Positions, outerRow, firstRow);
      ModuleType.addQuadrantPositions(size3Positions, outerRow, firstRow + rowStep);
      this.mResourcePositions[3] = size3Positions;
      // Size 4 gives six pairs, adding (3.25, 6.35) and (6.35, 3.25) from outerRow + rowStep =
      // 6.35 and dropping (4.25, 5.35)'s mirror (5.35, 4.25)… no, that one is kept. It is (4.25,
      // 5.35)'s counterpart (6.35, 4.25) that has no entry.
      List<Vector2> size4Positions = new List<Vector2>();
      ModuleType.addQuadrantPositions(size4Positions, firstRow, outerRow);
      ModuleType.addQuadrantPositions(size4Positions, firstRow, outerRow + rowStep);
      ModuleType.addQuadrantPositions(size4Positions, firstRow + rowStep, outerRow);
      ModuleType.addQuadrantPositions(size4Positions, outerRow, firstRow);
      ModuleType.addQuadrantPositions(size4Positions, outerRow, firstRow + rowStep);
      ModuleType.addQuadrantPositions(size4Positions, outerRow + rowStep, firstRow);
      this.mResourcePositions[4] = size4Positions;
      this.mRequiredStructure.set<ModuleTypeOxygenGenerator>();
      // There is one cost for each size from 0 to 4, so the extra size 4 costs 10.
      this.mBaseCosts = new int[5]{ 0, 2, 5, 7, 10 };
      this.initStrings();
    }
  }
}
