using System;
using System.Collections.Generic;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LifeTests
    {
        /// <summary>Clicks the menu button with this tooltip (not the tooltip shown under the mouse), then draws a frame.</summary>
        static GameRun press(GameRun game, string tooltip)
        {
            Rect r = game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Tooltip?.Contains(StringList.get(tooltip)) == true).VisibleRect;
            return game.Run(FormattableString.Invariant($"click {r.x + r.width / 2} {r.y + r.height / 2}"), "frames 1");
        }

        /// <summary>Places a module and links it as the placement and link tools do (the colony then builds it).</summary>
        static Module place<T>(Vector3 offset, int size, Module linkTo) where T : ModuleType
        {
            Vector3 position = Ship.getFirstOfType<ColonyShip>().getPosition() + offset;
            position.y = TerrainGenerator.getInstance().getFloorHeight();
            Module module = Module.create(position, size, ModuleTypeList.find<T>());
            module.onUserPlaced();
            if (linkTo != null)
            {
                Module.linkModules(linkTo, module, false);
            }
            return module;
        }

        /// <summary>Places a component where the module accepts it, as the edit tool does.</summary>
        static ConstructionComponent addComponent<T>(Module module) where T : ComponentType
        {
            ConstructionComponent component = ConstructionComponent.create(module, ComponentTypeList.find<T>());
            for (int i = 0; i < 8; i++)
            {
                component.setPosition(module.getPosition() + Quaternion.Euler(0f, i * 45f, 0f) * Vector3.forward * 3f);
                if (module.canPlaceComponent(component))
                {
                    break;
                }
            }
            component.setPositionY(module.getFloorPosition().y);
            module.addComponent(component);
            component.onUserPlaced();
            return component;
        }

        /// <summary>A small base: power, water and oxygen, an airlock, a canteen with a fountain and a table, a dorm
        /// with bunks and a storage dome; runs until the colony has built it.</summary>
        static Module[] buildBase(GameRun game)
        {
            Module solar = place<ModuleTypeSolarPanel>(new Vector3(-20, 0, 0), 1, null);
            Module water = place<ModuleTypeWaterExtractor>(new Vector3(-20, 0, -16), 0, solar);
            Module oxygen = place<ModuleTypeOxygenGenerator>(new Vector3(-36, 0, -16), 0, water);
            Module canteen = place<ModuleTypeCanteen>(new Vector3(-52, 0, -16), 1, oxygen);
            Module[] modules = { solar, water, oxygen, place<ModuleTypeAirlock>(new Vector3(-36, 0, 0), 0, oxygen), canteen,
                place<ModuleTypeDorm>(new Vector3(-52, 0, -34), 1, canteen), place<ModuleTypeStorage>(new Vector3(-36, 0, -32), 1, oxygen) };
            for (int i = 0; i < 20 && !modules.All(m => m.isBuilt()); i++)
            {
                game.Run("seconds 20");
            }
            Assert.All(modules, m => Assert.True(m.isBuilt(), m.getName()));
            addComponent<DrinkingFountain>(canteen);
            addComponent<Table>(canteen);
            addComponent<Bunk>(modules[5]);
            addComponent<Bunk>(modules[5]);
            return modules;
        }

        static IEnumerable<Character> of(List<Specialization> specializations) =>
            specializations.SelectMany(s => Character.getSpecializationCharacters(s) ?? new List<Character>());

        static IEnumerable<Character> colonists() => of(SpecializationList.getColonistSpecializations());

        static float indicator(Character character, string name) => character.getIndicators().First(i => i?.getName() == StringList.get(name)).getValue();

        /// <summary>In a base, colonists and bots follow their AI rules (carry materials and build, breathe
        /// inside, eat, drink, sleep, store resources, restore bots); their indicators fall and are restored.</summary>
        [Fact]
        public void ColonistsAndBotsLiveByTheirRulesInTheBase()
        {
            GameRun game = new GameRun().Title().NewGame();
            HashSet<string> rules = new HashSet<string>();
            Module[] modules = buildBase(game);
            int meals = Resource.getTotalAmounts().getAmount(ResourceTypeList.MealInstance);
            float lowestSleep = 1f;
            for (int i = 0; i < 120; i++)
            {
                game.Run("seconds 5");
                foreach (Character character in colonists().Concat(of(SpecializationList.getBotSpecializations())))
                {
                    rules.Add(character.getCurrentAiRule()?.GetType().Name);
                }
                lowestSleep = Math.Min(lowestSleep, colonists().Min(c => indicator(c, "sleep")));
            }

            Assert.Subset(rules, new HashSet<string> { "AiRuleGoGetResourceToConsume`1", "AiRuleGoConsumeResource", "AiRuleGoDrink", "AiRuleGoSleep",
                "AiRuleGoLoadResourcesToStore", "AiRuleGoStoreLoadedResources", "AiRuleGoRestore", "AiRuleWanderInterior" });
            Assert.True(Resource.getTotalAmounts().getAmount(ResourceTypeList.MealInstance) < meals);
            Assert.True(modules[6].getResourceStorage() > 0f);
            Assert.True(lowestSleep < 0.8f);
            Assert.All(colonists(), c => Assert.False(c.isIndicatorLow(CharacterIndicator.Oxygen)));
        }

        /// <summary>The end of colony life: colonists left outside lose oxygen (their other needs only after the grace
        /// period), die, their deaths are reported, and with no colonist left the game is over.</summary>
        [Fact]
        public void ColonistsLeftOutsideSuffocateAndTheGameIsOver()
        {
            GameRun game = new GameRun().Title().NewGame().Run("seconds 90");
            Assert.All(colonists(), c => Assert.True(indicator(c, "oxygen") < 0.9f && indicator(c, "nutrition") == 1f));
            game.Run("seconds 300");
            Assert.All(colonists(), c => Assert.True(indicator(c, "nutrition") < 1f));
            // Hungry but with no farm to reach, nobody fetches a meal outside.
            Assert.All(colonists(), c => Assert.Null(c.getLoadedResource()));

            for (int i = 0; i < 60 && game.Find(StringList.get("message_colonists_died_oxygen")) == null; i++)
            {
                game.Run("seconds 2");
            }
            Assert.NotNull(game.Find(StringList.get("message_colonists_died_oxygen")));
            game.Run("seconds 30");
            Assert.Empty(colonists());
            Assert.NotNull(game.Find(StringList.get("game_over_text")));
            game.Run("press " + StringList.get("ok"), "frames 2");
            Assert.NotNull(game.Title().Find(StringList.get("new_game")));
        }

        /// <summary>The flu spreads only to another living human: the colony's last colonist lives through it.</summary>
        [Fact]
        public void FluOfTheLastColonistSpreadsToNobody()
        {
            GameRun game = new GameRun().Title().NewGame();
            Human last = (Human)colonists().First();
            colonists().Where(c => c != last).ToList().ForEach(c => c.destroy());
            last.setCondition(TypeList<ConditionType, ConditionTypeList>.find<ConditionFlu>());
            for (int i = 0; i < 400 && last.getCondition() != null; i++)
            {
                game.Run("seconds 1");
            }
            Assert.Null(last.getCondition());
            Assert.False(last.isDead());
        }

        /// <summary>A new wind drift keeps the wind in its range: below 0.2 it falls faster than it rises, above 0.8 it
        /// rises faster than it falls (over 20 s, by up to 0.5 against 0.3).</summary>
        [Fact]
        public void WindKeepsToItsLowOrHighRange()
        {
            new GameRun().Title().NewGame();
            Indicator wind = EnvironmentManager.getInstance().getWindIndicator();
            for (int i = 0; i < 100; i++)
            {
                wind.setValue(0.1f);
                EnvironmentManager.getInstance().update(20f);
                Assert.InRange(wind.getValue(), 0f, 0.4001f);
                wind.setValue(0.9f);
                EnvironmentManager.getInstance().update(20f);
                Assert.InRange(wind.getValue(), 0.5999f, 1f);
            }
        }

        /// <summary>A click selects a colonist, a resource, a module or the ship and the info panel shows it;
        /// a placed module's priority is raised and lowered; recycling asks first, and a refusal keeps the ship.</summary>
        [Fact]
        public void ClickSelectsAndTheInfoPanelShowsItsActionsApply()
        {
            GameRun game = new GameRun().Title().NewGame();
            Vector3 eye = Camera.main.transform.position;
            Character colonist = colonists().OrderBy(c => (c.getPosition() - eye).sqrMagnitude).First();
            game.ClickAt(colonist.getPosition() + Vector3.up);
            Assert.Same(colonist, Selection.getSelected());
            Assert.NotNull(game.Find(colonist.getName()));
            Assert.NotNull(game.Find(StringList.get("oxygen")));

            Resource resource = Resource.findNearest(eye, null);
            game.ClickAt(resource.getPosition() + Vector3.up * 0.5f);
            Assert.Same(resource, Selection.getSelected());
            Assert.NotNull(game.Find(resource.getResourceType().getName()));

            Module panel = place<ModuleTypeSolarPanel>(new Vector3(-20, 0, 0), 1, null);
            game.ClickAt(panel.getPosition() + Vector3.up * 0.5f);
            Assert.Same(panel, Selection.getSelected());
            Assert.NotNull(game.Find(StringList.get("pending_resources")));
            press(game, "tooltip_priority_up");
            Assert.True(panel.isHighPriority());
            press(game, "tooltip_priority_down");
            Assert.False(panel.isHighPriority());

            // A click on nothing clears the selection.
            game.Run("seconds 1", "click 640 120", "frames 2");
            Assert.Null(Selection.getSelected());
            Assert.Null(game.Find(panel.getName()));

            ColonyShip ship = Ship.getFirstOfType<ColonyShip>();
            int metal = Resource.getTotalAmounts().getAmount(ResourceTypeList.MetalInstance);
            game.ClickAt(ship.getPosition() + Vector3.up * 2f);
            Assert.Same(ship, Selection.getSelected());
            press(game, "tooltip_recycle").Run("press " + StringList.get("no"), "frames 2");
            Assert.False(ship.isDestroyed());
            press(game, "tooltip_recycle").Run("press " + StringList.get("yes"), "seconds 2");
            Assert.True(ship.isDestroyed());
            Assert.Equal(metal + ship.calculateRecycleAmounts().getAmount(ResourceTypeList.MetalInstance), Resource.getTotalAmounts().getAmount(ResourceTypeList.MetalInstance));
        }

        /// <summary>Disabling a built, linked module stops it (and what it supplies); enabling restarts it. With the
        /// tops hidden a component inside a module is selected by a click.</summary>
        [Fact]
        public void ModulesAreDisabledAndEnabledAndComponentsSelected()
        {
            GameRun game = new GameRun().Title().NewGame();
            Module[] modules = buildBase(game);
            Module water = modules[1];
            game.ClickAt(water.getPosition() + Vector3.up * 0.5f);
            Assert.Same(water, Selection.getSelected());
            press(game, "tooltip_disable").Run("seconds 10");
            Assert.False(water.isEnabled());
            Assert.False(modules[2].hasWater());
            press(game, "tooltip_enable").Run("seconds 10");
            Assert.True(water.isOperational());
            Assert.True(modules[2].hasWater());

            ConstructionComponent fountain = modules[4].getComponents().First(c => c.getComponentType() is DrinkingFountain);
            game.Run("key Tab", "frames 5");
            for (int i = 0; i < 3 && Selection.getSelected() != fountain; i++)
            {
                game.ClickAt(fountain.getPosition() + Vector3.up * 0.5f);
            }
            Assert.Same(fountain, Selection.getSelected());
            Assert.NotNull(game.Find(fountain.getName()));
        }
    }
}

