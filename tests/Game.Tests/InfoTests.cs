using System.Collections.Generic;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>JOBS 14 (techs and milestones) and 15 (information windows).</summary>
    public class InfoTests
    {
        /// <summary>Title -> new game on the first planet -> runs until the colony ship has landed.</summary>
        static GameRun newGame()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("new_game"), "frames 2");
            if (game.Find(StringList.get("play_tutorial_suggestion")) != null)
            {
                game.Run("press " + StringList.get("no"), "frames 2");
            }
            Rect label = game.Find(PlanetList.get()[0].getName()).Rect;
            float x = label.x + label.width / 2, y = Screen.height / 2;
            game.Run($"move {x} {y}", $"click {x} {y}", "seconds 1", "press " + StringList.get("start_game"));
            for (int i = 0; i < 90 && game.Find(StringList.get("colonists")) == null; i++)
            {
                game.Run("seconds 1");
            }
            return game.Run("seconds 1");
        }

        /// <summary>A built module of this type on the first free spot around a point, linked to another module
        /// (the colony's build jobs are tested elsewhere; these windows only read the built base).</summary>
        static Module build<T>(Vector3 near, int size, Module linkTo = null) where T : ModuleType
        {
            Module module = Module.create(near, size, TypeList<ModuleType, ModuleTypeList>.find<T>());
            float floor = TerrainGenerator.getInstance().getFloorHeight();
            for (int r = 15; r < 200; r += 5)
            {
                for (int a = 0; a < 360; a += 30)
                {
                    Vector3 p = near + Quaternion.Euler(0, a, 0) * Vector3.forward * r;
                    PhysicsUtil.findFloor(new Vector3(p.x, floor + 10, p.z), out Vector3 hit, 256);
                    if (module.canPlaceModule(hit, Vector3.up, Module.ValidSizes[size]))
                    {
                        module.setPosition(new Vector3(p.x, floor, p.z));
                        module.onUserPlaced();
                        module.onBuilt();
                        if (linkTo != null)
                        {
                            Connection connection = Connection.create(module, linkTo);
                            connection.onUserPlaced();
                            connection.onBuilt();
                        }
                        return module;
                    }
                }
            }
            throw new System.InvalidOperationException("no place for " + typeof(T).Name);
        }

        /// <summary>A solar panel powering a landing pad beside the colony ship.</summary>
        static Module landingPad()
        {
            Module solar = build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            return build<ModuleTypeLandingPad>(solar.getPosition(), 2, solar);
        }

        static GuiRecord button(GameRun game, string image) => game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Image == image);

        static GameRun click(GameRun game, GuiRecord control) =>
            game.Run($"click {control.Rect.x + control.Rect.width / 2} {control.Rect.y + control.Rect.height / 2}", "frames 1");

        static bool ticked(GameRun game, GuiRecord checkbox) => game.Controls.Any(c => c.Image == "ButtonHighlight" && c.Rect.Equals(checkbox.Rect));

        /// <summary>JOB 14: a merchant with techs lands; the player moves one of its techs into the trade (trade
        /// refused while the base offers nothing), offers goods until the value is covered and trades: the tech is
        /// acquired, its message opens the techs window, which shows it enabled and the others disabled.</summary>
        [Fact]
        public void TechBoughtFromAMerchantIsAcquiredAndShownInTheTechsWindow()
        {
            GameRun game = newGame();
            landingPad();
            game.Run("seconds 1");
            MerchantShip ship;
            Tech tech;
            do
            {
                LandingShipManager.getInstance().trySpawnMerchantShip();
                ship = Ship.getFirstOfType<MerchantShip>();
                tech = TechList.get().FirstOrDefault(t => t.getValue() == 200 && ship.getProductAmounts().getProductCount(new ProductTech(t)) > 0);
                if (tech == null)
                {
                    ship.destroy();
                }
            } while (tech == null);
            for (int i = 0; i < 60 && !ship.canTrade(); i++)
            {
                game.Run("seconds 1");
            }
            Vector3 at = Camera.main.WorldToScreenPoint(ship.getPosition());
            game.Run($"move {at.x} {Screen.height - at.y}", $"click {at.x} {Screen.height - at.y}", "frames 1");
            Assert.NotNull(game.Find(StringList.get("trading")));

            click(game, button(game, tech.getIcon().name));
            Assert.False(button(game, ResourceList.StaticIcons.Trade.name).Enabled);
            // Medical supplies first (the most value for the ship's cargo space), then metal.
            int supplies = Resource.calculateTradeableCounts().getAmount(ResourceTypeList.find<MedicalSupplies>());
            for (int i = 0; i < 40 && !button(game, ResourceList.StaticIcons.Trade.name).Enabled; i++)
            {
                click(game, button(game, (i < supplies ? ResourceTypeList.find<MedicalSupplies>() : ResourceTypeList.MetalInstance).getIcon().name));
            }
            Assert.False(TechManager.getInstance().isAcquired(tech));
            click(game, button(game, ResourceList.StaticIcons.Trade.name)).Run("frames 2");
            Assert.True(TechManager.getInstance().isAcquired(tech));

            game.Run("seconds 3", "press " + StringList.get("tech_x_acquired", tech.getName()), "frames 2");
            Assert.NotNull(game.Find(StringList.get("techs")));
            foreach (Tech t in TechList.get())
            {
                Assert.Equal(t == tech, game.Controls.Last(c => c.Text == t.getName()).Enabled);
            }
        }
    }
}
