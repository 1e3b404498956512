using System;
using System.Collections.Generic;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuildTests
    {
        /// <summary>The script position (pixels from the top left) where the camera shows this world position.</summary>
        static string at(Vector3 position, float dx = 0f)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(position);
            return FormattableString.Invariant($"{p.x + dx} {Screen.height - p.y}");
        }

        /// <summary>Moves the mouse onto the ground position (the placement preview follows it) and clicks there.</summary>
        static string[] clickOn(Vector3 position) => new[] { "move " + at(position), "click " + at(position, 1f), "frames 2" };

        /// <summary>Moves the camera with the move keys until it looks at the position, then lets it come to rest.</summary>
        static void focus(GameRun game, Vector3 position)
        {
            for (int i = 0; i < 60; i++)
            {
                Transform t = Camera.main.transform;
                Vector3 d = position - (t.position - t.forward * (t.position.y / t.forward.y));
                float forward = Vector3.Dot(d, new Vector3(t.forward.x, 0f, t.forward.z).normalized), right = Vector3.Dot(d, t.right);
                if (Mathf.Abs(forward) < 5f && Mathf.Abs(right) < 5f)
                {
                    break;
                }
                string key = Mathf.Abs(forward) > Mathf.Abs(right) ? (forward > 0f ? "W" : "S") : (right > 0f ? "D" : "A");
                game.Run("keydown " + key, "frames 5", "keyup " + key);
            }
            game.CameraAtRest();
        }

        /// <summary>Build menu (interior N, exterior X) -> the module type -> grown with the zoom key -> a click on the
        /// ground at the position.</summary>
        static void place(GameRun game, string type, Vector3 position, int grow = 0)
        {
            focus(game, position);
            game.Run("key " + (TypeList<ModuleType, ModuleTypeList>.get().First(t => t.GetType().Name == type).isExterior() ? "X" : "N"), "frames 2", "press (Build)" + type, "frames 15");
            game.Run(Enumerable.Repeat("key R", grow).Concat(clickOn(position)).ToArray());
        }

        /// <summary>Places the module at the given distance from a module it is to be linked to (the first that has room,
        /// else from the point), trying the directions around it from the preferred one (degrees from +z) on until the
        /// ground and the neighbours let it stand and the link is offered; one that can't be linked there is recycled.</summary>
        static Module near(GameRun game, string type, Vector3 around, float distance, float angle, int grow, params Module[] linkTo)
        {
            foreach (Module parent in linkTo.DefaultIfEmpty())
            {
                for (int i = 0; i < 48; i++)
                {
                    int count = Module.getModuleCount();
                    Vector3 position = (parent?.getPosition() ?? around) + Quaternion.Euler(0f, angle + (i % 2 == 0 ? 22.5f : -22.5f) * ((i % 16 + 1) / 2), 0f) * Vector3.forward * (distance + (i / 16 == 1 ? 3f : i / 16 * -1.5f));
                    place(game, type, position, grow);
                    if (Module.getModuleCount() > count)
                    {
                        Module module = Module.findClosest(position);
                        if (parent == null || link(game, parent, module))
                        {
                            return module;
                        }
                        game.Run("key Delete", "frames 2");
                    }
                }
            }
            throw new Exception("no place for " + type);
        }

        /// <summary>Clicks the construction (around the characters walking over it) until it is selected.</summary>
        static void select(GameRun game, Selectable selectable)
        {
            for (int i = 0; i < 6 && Selection.getSelected() != selectable; i++)
            {
                game.Run("click " + at(selectable.getPosition() + new Vector3(i % 3 - 1, 0f, i / 3)), "frames 15");
            }
            Assert.Same(selectable, Selection.getSelected());
        }

        /// <summary>Selects one module, then the other; presses the link button drawn between them when it is offered.</summary>
        static bool link(GameRun game, Module a, Module b)
        {
            game.Run("key Escape", "frames 2");
            focus(game, (a.getPosition() + b.getPosition()) * 0.5f);
            // A click landing on a character walking by in between breaks the pair: then both are clicked again.
            for (int i = 0; i < 3; i++)
            {
                select(game, a);
                select(game, b);
                if (Selection.getLinkTarget() == a)
                {
                    game.Click(game.Hud("tooltip_link"));
                    return true;
                }
            }
            return false;
        }

        static void until(GameRun game, Func<bool> condition, int seconds = 300, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            for (int i = 0; i < seconds && !condition(); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(condition(), "still waiting at line " + line);
        }

        static int count<T>() where T : ResourceType => Resource.getCountOfType(ResourceTypeList.find<T>());

        /// <summary>The build menu places an airlock and a grown oxygen generator, a corridor links them;
        /// bots and colonists bring the materials from the ship's cargo and build all three.</summary>
        [Fact]
        public void BuildMenuPlacesModulesThatTheColonyLinksAndBuilds()
        {
            GameRun game = new GameRun().Title().NewGame();
            int metal = count<Metal>(), bioplastic = count<Bioplastic>();
            float away = flattest(Ship.getFirstOfType<ColonyShip>().getPosition());
            Module airlock = near(game, nameof(ModuleTypeAirlock), Ship.getFirstOfType<ColonyShip>().getPosition(), 25f, away, 0);
            // On the airlock the generator can't stand: the click is refused with the hint and nothing is added.
            int modules = Module.getModuleCount();
            place(game, nameof(ModuleTypeOxygenGenerator), airlock.getPosition());
            Assert.Equal(modules, Module.getModuleCount());
            Assert.NotNull(game.Find(StringList.get("hint_placement_invalid")));
            // Beside it, grown one size with the zoom key, and linked.
            Module oxygen = near(game, nameof(ModuleTypeOxygenGenerator), default, 22f, away, 1, airlock);
            Assert.Equal(1, oxygen.getSizeIndex());
            Construction corridor = oxygen.getLink(0);
            Assert.Same(airlock, corridor.getLink(0) == oxygen ? corridor.getLink(1) : corridor.getLink(0));

            HashSet<string> workers = new HashSet<string>();
            for (int i = 0; i < 300 && !corridor.isBuilt(); i++)
            {
                game.Run("seconds 1");
                foreach (Character character in SpecializationList.get().SelectMany(s => Character.getSpecializationCharacters(s) ?? new List<Character>()))
                {
                    string rule = character.getCurrentAiRule()?.GetType().Name;
                    if (rule == nameof(AiRuleGoDeliverConstructionMaterials) || rule == nameof(AiRuleGoBuild))
                    {
                        workers.Add(character.GetType().Name + " " + rule);
                    }
                }
            }
            Assert.True(airlock.isBuilt() && oxygen.isBuilt() && corridor.isBuilt());
            Assert.Subset(workers, new HashSet<string> { "Colonist AiRuleGoDeliverConstructionMaterials", "Bot AiRuleGoDeliverConstructionMaterials", "Bot AiRuleGoBuild" });
            ResourceAmounts cost = new ResourceAmounts();
            Array.ForEach(new[] { airlock, oxygen, corridor }, c => cost.add(c.calculateCost()));
            Assert.Equal(metal - cost.getAmount(ResourceTypeList.find<Metal>()), count<Metal>());
            Assert.Equal(bioplastic - cost.getAmount(ResourceTypeList.find<Bioplastic>()), count<Bioplastic>());
        }

        /// <summary>The build menu: the modules that need an oxygen generator stay disabled until one is built; the zoom
        /// keys size the ghost within its type's sizes, its cost following; a right click or escape cancels it.</summary>
        [Fact]
        public void PlacementSizesWithinTheTypeAndCanBeCancelled()
        {
            GameRun game = new GameRun().Title().NewGame().Run("key N", "frames 2");
            Assert.Null(game.Find("(Build)" + nameof(ModuleTypeCanteen)));
            Assert.Contains(game.Controls, c => !c.Enabled && c.Tooltip == StringList.get("tooltip_requires", ModuleTypeList.find<ModuleTypeOxygenGenerator>().getName()));

            Vector3 ground = Ship.getFirstOfType<ColonyShip>().getPosition() + Camera.main.transform.right * 25f;
            string metal = ResourceTypeList.find<Metal>().getName();
            game.Run("press (Build)" + nameof(ModuleTypeOxygenGenerator), "frames 15", "move " + at(ground), "frames 2");
            Assert.Equal("1", game.Find(metal).Text);
            game.Run("key R", "key R", "frames 2");
            Assert.Equal("2", game.Find(metal).Text);
            game.Run("key F", "key F", "frames 2");
            Assert.Equal("1", game.Find(metal).Text);
            game.Run("click " + at(ground) + " right", "frames 2");
            Assert.Equal(0, Module.getModuleCount());

            game.Run("key N", "frames 2", "press (Build)" + nameof(ModuleTypeAirlock), "frames 15", "move " + at(ground), "frames 2");
            Assert.Equal(1, Module.getModuleCount());
            game.Run("key Escape", "frames 2");
            Assert.Equal(0, Module.getModuleCount());
        }

        /// <summary>A new module must stand where a corridor could link it: beside an airlock already linked inside
        /// (a dead end), out of the generator's reach, a water extractor is placed and linked (then recycled), a second
        /// generator is refused.</summary>
        [Fact]
        public void PlacementNeedsAModuleItCanBeLinkedTo()
        {
            GameRun game = new GameRun().Title().NewGame();
            float away = flattest(Ship.getFirstOfType<ColonyShip>().getPosition());
            Module airlock = near(game, nameof(ModuleTypeAirlock), Ship.getFirstOfType<ColonyShip>().getPosition(), 25f, away, 0);
            Module oxygen = near(game, nameof(ModuleTypeOxygenGenerator), default, 22f, away, 0, airlock);
            Vector3 forward = (oxygen.getPosition() - airlock.getPosition()).normalized, spot = default;
            int modules = Module.getModuleCount();
            foreach (Vector3 candidate in from d in new[] { 20f, 23f, 26f } from a in new[] { 90f, -90f, 110f, -110f }
                     select airlock.getPosition() + Quaternion.Euler(0f, a, 0f) * forward * d)
            {
                // Out of the generator's reach (the corridor's length and both radii).
                if (Module.getModuleCount() == modules && (candidate - oxygen.getPosition()).magnitude > 28f)
                {
                    place(game, nameof(ModuleTypeWaterExtractor), spot = candidate);
                }
            }
            Module extractor = Module.findClosest(spot);
            Assert.True(link(game, airlock, extractor));
            select(game, extractor);
            game.Run("key Delete", "frames 2");
            Assert.True(extractor.isDestroyed() && airlock.getLinkCount() == 1);

            place(game, nameof(ModuleTypeOxygenGenerator), spot);
            Assert.Equal(modules, Module.getModuleCount());
            Assert.NotNull(game.Find(StringList.get("hint_placement_invalid")));
        }

        /// <summary>The direction (degrees from +z) from the point in which the ground stays flattest, as the player
        /// picks where to build.</summary>
        static float flattest(Vector3 origin) => Enumerable.Range(0, 12).Select(i => i * 30f).OrderBy(angle =>
            (from x in new[] { -30f, -15f, 0f, 15f, 30f } from z in new[] { 20f, 40f, 60f, 80f, 100f }
             select PhysicsUtil.findFloor(origin + Quaternion.Euler(0f, angle, 0f) * new Vector3(x, 0f, z), out Vector3 floor) ? Mathf.Abs(floor.y - origin.y) : 100f).Sum()).First();

        /// <summary>Selects the built module, opens its edit menu, picks the component and clicks the floor at the
        /// position; the last component of the module is returned, or null when the click was refused with the hint.</summary>
        static ConstructionComponent placeComponent(GameRun game, Module module, string type, Vector3 position)
        {
            int count = module.getComponentCount();
            focus(game, module.getPosition());
            select(game, module);
            game.Run("press " + StringList.get("tooltip_edit"), "frames 2", "press (Build)" + type, "frames 15").Run(clickOn(position));
            ConstructionComponent component = module.getComponentCount() > count ? module.getComponents().Last() : null;
            Assert.True(component != null || game.Find(StringList.get("hint_placement_invalid")) != null);
            game.Run("key Escape", "frames 2", "key Escape", "frames 2");
            return component;
        }

        /// <summary>Places the component in a corner of the module, from the first one given: where the click is refused,
        /// the player tries the next one.</summary>
        static ConstructionComponent inCorner(GameRun game, Module module, string type, int first = 0)
        {
            ConstructionComponent component = null;
            for (int i = first; i < 4 && component == null; i++)
            {
                component = placeComponent(game, module, type,
                    module.getPosition() + Quaternion.Euler(0f, 90f * i, 0f) * (module.getTransform().forward + module.getTransform().right) * 2f);
            }
            return component;
        }

        /// <summary>A base with power (solar panel, power collector for the night), water, oxygen, a canteen,
        /// a processing plant and a factory. Components placed from the edit menus are built and operate: colonists
        /// drink at the canteen's fountain, the factory's spares workshop turns metal and bioplastic into spares, the
        /// canteen's meal maker (a producer that needs no maintenance) turns vegetables into meals, the processing plant's
        /// metal processor turns ore into metal. A click on a pad selects it.</summary>
        [Fact]
        public void ComponentsPlacedInABuiltModuleAreBuiltAndOperate()
        {
            GameRun game = new GameRun().Title().NewGame();
            float away = flattest(Ship.getFirstOfType<ColonyShip>().getPosition());
            Module airlock = near(game, nameof(ModuleTypeAirlock), Ship.getFirstOfType<ColonyShip>().getPosition(), 25f, away, 0);
            Module oxygen = near(game, nameof(ModuleTypeOxygenGenerator), default, 20f, away, 0, airlock);
            Module solar = near(game, nameof(ModuleTypeSolarPanel), default, 22f, away + 90f, 0, airlock, oxygen);
            Module collector = near(game, nameof(ModuleTypePowerCollector), default, 20f, away + 90f, 0, solar, airlock);
            until(game, () => oxygen.isBuilt());
            Module plant = near(game, nameof(ModuleTypeProcessingPlant), default, 26f, away, 0, oxygen);
            Module canteen = near(game, nameof(ModuleTypeCanteen), default, 26f, away - 90f, 0, oxygen, plant);
            near(game, nameof(ModuleTypeWaterExtractor), default, 20f, away - 90f, 0, airlock, canteen, oxygen, solar);
            until(game, () => canteen.getLink(0).isBuilt());

            // A table clicked onto the fountain is refused.
            Vector3 spot = canteen.getPosition() + (canteen.getTransform().forward + canteen.getTransform().right) * 2f;
            ConstructionComponent fountain = placeComponent(game, canteen, nameof(DrinkingFountain), spot);
            Assert.Null(placeComponent(game, canteen, nameof(Table), spot));
            Assert.Same(fountain, canteen.getComponents().Single());

            ConstructionComponent mealMaker = inCorner(game, canteen, nameof(MealMaker), 1);

            until(game, () => plant.isBuilt());
            Module factory = near(game, nameof(ModuleTypeFactory), default, 26f, away, 0, plant, canteen, oxygen);
            until(game, () => factory.getLink(0).isBuilt());

            // The grids reach the new module: power, water and then oxygen from the generator.
            until(game, () => factory.isPowered() && factory.hasWater() && factory.getOxygenIndicator().getValue() > 0.5f, 60);
            Assert.True(oxygen.isOperational() && collector.getStoredPower() > 0);
            ConstructionComponent workshop = inCorner(game, factory, nameof(SparesWorkshop));
            until(game, () => fountain.isBuilt() && workshop.isBuilt() && mealMaker.isBuilt());
            // The biodome's harvest is stood in for: vegetables land beside the ship's cargo, for the colony to bring in.
            Ship ship = Ship.getFirstOfType<ColonyShip>();
            for (int i = 0; i < 6; i++)
            {
                Vector3 position = ship.getPosition() + ship.getTransform().right * 20f + ship.getDirection() * i + Vector3.up * 10f;
                Resource.create(ResourceTypeList.find<Vegetables>(), ResourceSubtype.Lettuce, position, Location.Exterior).drop(Resource.State.Idle);
            }

            // Two spares come out at once, from the metal and bioplastic the workshop took; a meal comes out of the
            // vegetables (the colonists only eat meals). Meanwhile colonists drink.
            int metal = count<Metal>(), bioplastic = count<Bioplastic>();
            bool produced = false, cooked = false, drunk = false;
            for (int i = 0; i < 600 && !(produced && cooked); i++)
            {
                int spares = count<Spares>(), meals = count<Meal>();
                drunk |= fountain.getInteractionCount() > 0;
                game.Run("seconds 1");
                produced |= count<Spares>() == spares + 2;
                cooked |= count<Meal>() > meals;
            }
            Assert.True(produced && count<Metal>() < metal && count<Bioplastic>() < bioplastic);
            Assert.True(cooked && count<Vegetables>() < 6);
            Assert.True(drunk);

            // The processing plant's metal processor turns ore, laid by the ship as a mine would, into metal. Hovering it
            // over the plant's floor needs its anchor point.
            ConstructionComponent processor = inCorner(game, plant, nameof(MetalProcessor));
            until(game, () => processor.isBuilt());
            PhysicsUtil.findFloor(ship.getPosition() - ship.getTransform().right * 9f, out Vector3 floor);
            Resource.create(ResourceTypeList.OreInstance, floor, Location.Exterior).drop(Resource.State.Idle);
            // The metal comes out into the processor, whence the workshop's carriers may soon take it: watched each frame.
            bool smelted = false;
            for (int i = 0; i < 900 * Player.Host.FramesPerSecond && !(smelted && count<Ore>() == 0); i++)
            {
                game.Run("frames 1");
                smelted |= processor.contains(ResourceTypeList.MetalInstance);
            }
            Assert.True(smelted && count<Ore>() == 0);

            // With the tops hidden, a click on a pad (its model is the prefab its type names) selects it, not its dome.
            Module dome = GameRun.Build<ModuleTypeBioDome>(ship.getPosition(), 1);
            ConstructionComponent pad = GameRun.BuildComponent<WheatPad>(dome, dome.getPosition() + dome.getTransform().right * 2f);
            game.Run("key Tab", "frames 5").ClickAt(pad.getPosition() + Vector3.up * 0.5f);
            Assert.Same(pad, Selection.getSelected());
        }
    }
}
