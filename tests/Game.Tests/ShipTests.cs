// Jobs 9-11: landing permissions, trade with merchant ships, visitors and visitor events. The landing pad, the
// starport and the small base the visitors breathe in are built through the game's own API (building them is job 5);
// the ships, the windows and the characters then run as the player meets them.
using System;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShipTests
    {
        /// <summary>A landing pad powered by a solar panel next to the colony ship.</summary>
        static Module pad(GameRun game)
        {
            Vector3 at = Ship.getFirstOfType<ColonyShip>().getPosition();
            Module pad = GameRun.Build<ModuleTypeLandingPad>(at, 2, GameRun.Build<ModuleTypeSolarPanel>(at, 2, null));
            game.Run("seconds 1");
            Assert.True(pad.isOperational());
            return pad;
        }

        /// <summary>Runs the ship manager's clock (its spawn timers) for this long.</summary>
        static void shipTime(float seconds)
        {
            for (float t = 0; t < seconds; t += 1.1372f)
            {
                LandingShipManager.getInstance().update(1.1372f);
            }
        }

        static T landed<T>(GameRun game) where T : LandingShip
        {
            T ship = Ship.getFirstOfType<T>();
            for (int i = 0; i < 60 && !ship.isLanded(); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(ship.isLanded());
            return ship;
        }

        static GuiRecord button(GameRun game, Func<GuiRecord, bool> match) =>
            game.Controls.Last(c => c.Kind == GuiControlKind.Button && match(c));

        static GuiRecord icon(GameRun game, string image) => button(game, c => c.Image != null && c.Image.EndsWith(image));

        /// <summary>A ship type's box in the landing permissions window.</summary>
        static GuiRecord box(GameRun game, string tooltip) => button(game, c => c.Tooltip != null && c.Tooltip.StartsWith(StringList.get(tooltip)));

        /// <summary>Clicks the ship, after a click on open ground that closes any info panel over it.</summary>
        static GameRun clickShip(GameRun game, Ship ship) =>
            game.Run("seconds 1", "click 640 100", "frames 2").ClickAt(ship.getPosition());

        /// <summary>The window's ship types and percentages decide what lands: with colonists and merchants
        /// unticked nothing comes (and the percentages are locked); colonists set to all guards land as guards.</summary>
        [Fact]
        public void LandingPermissionsWindowDecidesWhichShipsLandAtThePad()
        {
            GameRun game = new GameRun().Title().NewGame();
            Module landingPad = pad(game);
            game.Run("key F5", "frames 2");
            game.Click(box(game, "tooltip_permission_colonists"));
            game.Click(box(game, "tooltip_permission_merchants"));
            Assert.All(game.Controls.Where(c => c.Text == "+"), c => Assert.False(c.Enabled));
            game.Run("key F5", "frames 1");
            shipTime(2000);
            Assert.Equal(0, Ship.getCountOfType<LandingShip>());

            // Colonists again, all of them guards: raising one share takes it from the others.
            game.Run("key F5", "frames 2");
            game.Click(box(game, "tooltip_permission_colonists"));
            string guard = SpecializationList.find<Guard>().getName();
            float row = game.Find(guard).Rect.y;
            for (int i = 0; i < 25; i++)
            {
                game.Click(button(game, c => c.Text == "+" && c.Rect.y == row));
            }
            Assert.Equal(new[] { "0%", "0%", "0%", "0%", "100%" }, game.Controls.Where(c => c.Text.EndsWith("%")).Select(c => c.Text));
            game.Run("key F5", "frames 1");
            int colonists = Character.getCountOfType<Colonist>(), guards = Character.getCountOfSpecialization(SpecializationList.find<Guard>());
            shipTime(400);
            Assert.Equal(0, Ship.getCountOfType<MerchantShip>());
            ColonistShip ship = landed<ColonistShip>(game);
            Assert.True((ship.getPosition() - landingPad.getFloorPosition()).magnitude < 0.5f);
            int arrived = Character.getCountOfType<Colonist>() - colonists;
            Assert.InRange(arrived, 2, 4);
            Assert.Equal(guards + arrived, Character.getCountOfSpecialization(SpecializationList.find<Guard>()));
        }

        /// <summary>A merchant lands; clicking it opens the merchant window; its goods for the colony's metal;
        /// the bought goods are unloaded at once, the colonists carry the metal to the ship, which then leaves.</summary>
        [Fact]
        public void MerchantWindowTradesGoodsThatTheColonistsCarryToTheShip()
        {
            GameRun game = new GameRun().Title().NewGame();
            pad(game);
            LandingShipManager.getInstance().trySpawnMerchantShip();
            MerchantShip ship = landed<MerchantShip>(game);
            clickShip(game, ship);
            Assert.NotNull(game.Find(StringList.get("trading")));
            Assert.NotNull(game.Find(ship.getMerchantName()));

            Product bought = null;
            foreach (ProductAmount amount in ship.getProductAmounts())
            {
                if (amount.getProduct() is ProductResource product && !product.getResourceType().isInmaterial() && product.getResourceType() != ResourceTypeList.MetalInstance)
                {
                    bought = product;
                }
            }
            ResourceType boughtType = ((ProductResource)bought).getResourceType(), metal = ResourceTypeList.MetalInstance;
            int boughtBefore = Resource.getCountOfType(boughtType), inStock = ship.getProductAmounts().getProductCount(bought), metalBefore = Resource.getCountOfType(metal);
            game.Click(button(game, c => c.Image == bought.getIcon().name && c.Rect.y < game.Find(StringList.get("merchant_trade")).Rect.y));
            while (!icon(game, "Colored Trade").Enabled)
            {
                game.Click(icon(game, metal.getIcon().name));
            }
            int paid = metalBefore - Resource.calculateTradeableCounts().getAmount(metal);
            game.Click(icon(game, "Colored Trade"));
            Assert.Null(game.Find(StringList.get("trading")));
            Assert.Equal(inStock - ship.getProductAmounts().getProductCount(bought), Resource.getCountOfType(boughtType) - boughtBefore);
            Assert.True(Resource.getCountOfType(boughtType) > boughtBefore);

            for (int i = 0; i < 300 && !ship.isDestroyed(); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(ship.isDestroyed());
            Assert.Equal(metalBefore - paid, Resource.getCountOfType(metal));
        }

        /// <summary>The trade is enabled only once the colony gives as much as the merchant's goods plus commission;
        /// closing the window frees the goods picked for it; dismissing sends the merchant away without a trade.</summary>
        [Fact]
        public void MerchantWindowRefusesShortTradesFreesGoodsOnCloseAndDismissSendsTheShipAway()
        {
            GameRun game = new GameRun().Title().NewGame();
            pad(game);
            LandingShipManager.getInstance().trySpawnMerchantShip();
            MerchantShip ship = landed<MerchantShip>(game);
            clickShip(game, ship);
            string metal = ResourceTypeList.MetalInstance.getIcon().name, coins = ResourceTypeList.CoinsInstance.getIcon().name;
            int stock = Resource.getCountOfType(ResourceTypeList.MetalInstance);
            // One metal pays for a few coins, but not for more coins than it is worth.
            GuiRecord trade() => icon(game, "Colored Trade");
            GuiRecord merchantCoins() => button(game, c => c.Image == coins && c.Rect.y < game.Find(StringList.get("merchant_trade")).Rect.y);
            game.Click(icon(game, metal));
            Assert.False(trade().Enabled);
            game.Click(merchantCoins());
            Assert.True(trade().Enabled);
            for (int i = 0; i < 40 && trade().Enabled; i++)
            {
                game.Click(merchantCoins());
            }
            Assert.False(trade().Enabled);
            game.Click(icon(game, metal));
            Assert.True(trade().Enabled);
            Assert.True(Resource.calculateTradeableCounts().getAmount(ResourceTypeList.MetalInstance) <= stock - 2);

            game.Click(button(game, c => c.Image == "Colored Cancel" && c.Rect.y < game.Find(StringList.get("merchant_stock")).Rect.y));
            Assert.Null(game.Find(StringList.get("trading")));
            Assert.Equal(stock, Resource.calculateTradeableCounts().getAmount(ResourceTypeList.MetalInstance));

            clickShip(game, ship);
            game.Click(icon(game, "Colored Cancel"));
            Assert.False(ship.canTrade());
            for (int i = 0; i < 120 && !ship.isDestroyed(); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(ship.isDestroyed());
            Assert.Equal(stock, Resource.getCountOfType(ResourceTypeList.MetalInstance));
        }

        /// <summary>The base the visitors breathe in: water, oxygen, a control center (returned) and an airlock, powered
        /// from the pad's panel; and a starport for the large ships.</summary>
        static Module visitorBase(Module landingPad)
        {
            Module water = GameRun.Build<ModuleTypeWaterExtractor>(landingPad.getPosition(), 0, landingPad);
            Module oxygen = GameRun.Build<ModuleTypeOxygenGenerator>(water.getPosition(), 1, water);
            Module control = GameRun.Build<ModuleTypeControlCenter>(oxygen.getPosition(), 1, oxygen);
            GameRun.Build<ModuleTypeAirlock>(oxygen.getPosition(), 0, oxygen);
            GameRun.Build<ModuleTypeStarport>(landingPad.getPosition(), 4, GameRun.Build<ModuleTypeSolarPanel>(landingPad.getPosition(), 2, landingPad));
            return control;
        }

        /// <summary>No transmission is heard until a worker mans the radio console for the antenna; then an
        /// intercepted transmission offers a visitor event and its reward; accepting it lands the event's visitors, who
        /// breathe in the base and, once cared for and after their stay, board again paying the reward offered each;
        /// the ship leaves with the last of them.</summary>
        [Fact]
        public void TransmissionBringsVisitorsWhoPayTheEventsRewardOnLeaving()
        {
            GameRun game = new GameRun().Title().NewGame();
            Module control = visitorBase(pad(game));
            Module antenna = GameRun.Build<ModuleTypeRadioAntenna>(control.getPosition(), 2, control);
            string transmission = StringList.get("message_incoming_transmission");
            for (int i = 0; i < 10; i++)
            {
                VisitorEventManager.getInstance().update(901);
            }
            Assert.Null(game.Run("frames 2").Find(transmission));

            GameRun.BuildComponent<RadioConsole>(control, control.getPosition() + Vector3.right * 2);
            for (int i = 0; i < 200 && antenna.isUnoperated(); i++)
            {
                game.Run("seconds 1");
            }
            for (int i = 0; i < 30 && game.Find(transmission) == null; i++)
            {
                VisitorEventManager.getInstance().update(901);
                game.Run("frames 2");
            }
            game.Run("seconds 1", "press " + transmission, "frames 2");
            Assert.NotNull(game.Find(StringList.get("transmission")));
            int reward(string key) => int.Parse(game.Find(StringList.get(key) + ": ")?.Text ?? "0");
            int coinsReward = reward("coins"), prestigeReward = reward("prestige");
            Assert.True(coinsReward + prestigeReward > 0);
            game.Run("press " + StringList.get("yes"), "frames 1");
            Assert.Null(game.Find(StringList.get("transmission")));

            VisitorShip ship = landed<VisitorShip>(game);
            game.Run("frames 2");
            int count = ship.getPendingVisitorCount();
            Assert.InRange(count, 5, 15);
            Assert.Equal(count, Character.getSpecializationCharacters(SpecializationList.VisitorInstance).Count(c => c.isLowStatus() || c.getCondition() != null));
            // The colony's care (meals, water, beds, the sick bay) is stood in for: their needs are filled.
            foreach (Human visitor in Character.getSpecializationCharacters(SpecializationList.VisitorInstance))
            {
                visitor.clearCondition();
                foreach (Indicator indicator in visitor.getIndicators().Where(i => i != null))
                {
                    indicator.setValue(indicator.getMax());
                }
            }
            // Each guest pays its coins as it boards (the prestige shows at the colony's next tick).
            float prestige = Colony.getInstance().getPrestigeIndicator().getValue();
            for (int i = 0; i < 400 && !ship.isDestroyed(); i++)
            {
                int coins = Resource.getCountOfType(ResourceTypeList.CoinsInstance), guests = ship.getPendingVisitorCount();
                game.Run("seconds 1");
                Assert.Equal(coins + (guests - ship.getPendingVisitorCount()) * coinsReward, Resource.getCountOfType(ResourceTypeList.CoinsInstance));
            }
            Assert.True(ship.isDestroyed());
            Assert.Empty(Character.getSpecializationCharacters(SpecializationList.VisitorInstance));
            Assert.Equal(prestige + count * prestigeReward, Colony.getInstance().getPrestigeIndicator().getValue());
        }

        /// <summary>A merchant saved while landed comes back landed with its stock, blocking the ground in front of
        /// it again, and frees that ground when it takes off; the landing permissions are kept.</summary>
        [Fact]
        public void ShipLoadedWhileLandedKeepsItsStockAndFreesItsGroundOnTakeOff()
        {
            GameRun game = new GameRun().Title().NewGame();
            pad(game);
            LandingShipManager.getInstance().trySpawnMerchantShip();
            MerchantShip ship = landed<MerchantShip>(game);
            int stock = ship.getProductAmounts().getTotalAmount();
            game.Run("key F5", "frames 2");
            game.Click(box(game, "tooltip_permission_colonists"));
            game.Run("key F5", "key F9", "seconds 1");
            GameManager.getInstance().setGameStateTitle();
            game.Title().Run("press " + StringList.get("continue_game"), "frames 2");
            for (int i = 0; i < 90 && game.Hud("colonists") == null; i++)
            {
                game.Run("seconds 1");
            }
            ship = landed<MerchantShip>(game);
            Assert.Equal(stock, ship.getProductAmounts().getTotalAmount());
            Assert.False(LandingShipManager.getInstance().getLandingPermissions().areColonistsAllowed());
            NavigationNode node = NavigationGraph.getExterior().findNearestNode(ship.getPosition() + ship.getDirection(), 1, null);
            Assert.False(node.isActive());

            clickShip(game, ship);
            game.Click(icon(game, "Colored Cancel"));
            for (int i = 0; i < 120 && !ship.isDestroyed(); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(ship.isDestroyed());
            Assert.True(node.isActive());
        }

        /// <summary>The visitors box stays off and locked until a starport is built; ticked then, tourists still
        /// wait for the colony's prestige to pass the threshold; large ships land at the starport only.</summary>
        [Fact]
        public void TouristsNeedAStarportTheirPermissionAndPrestige()
        {
            GameRun game = new GameRun().Title().NewGame();
            Module landingPad = pad(game);
            game.Run("key F5", "frames 2");
            Assert.False(box(game, "tooltip_permission_visitors").Enabled);
            game.Click(box(game, "tooltip_permission_colonists"));
            game.Click(box(game, "tooltip_permission_merchants"));
            game.Run("key F5", "frames 1");

            visitorBase(landingPad);
            game.Run("seconds 1", "key F5", "frames 2");
            Assert.True(box(game, "tooltip_permission_visitors").Enabled);
            game.Click(box(game, "tooltip_permission_visitors"));
            game.Run("key F5", "frames 1");
            shipTime(1000);
            Assert.Equal(0, Ship.getCountOfType<LandingShip>());

            GameRun.Build<ModuleTypeMonolith>(landingPad.getPosition(), 2, null);
            game.Run("seconds 1");
            shipTime(400);
            Assert.Equal(1, Ship.getCountOfType<LandingShip>());
            VisitorShip ship = landed<VisitorShip>(game);
            game.Run("frames 2");
            bool large = ship.getRadius() > 4;
            Module port = Module.findOperational(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeStarport>());
            Assert.Equal(large, (ship.getPosition() - port.getFloorPosition()).magnitude < 0.5f);
            Assert.InRange(ship.getPendingVisitorCount(), large ? 9 : 3, large ? 15 : 8);
        }
    }
}
