using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ShipTests
    {
        readonly ITestOutputHelper mOut;
        public ShipTests(ITestOutputHelper o) { mOut = o; }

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

        static Module build<T>(Vector3 near, int size) where T : ModuleType
        {
            ModuleType type = TypeList<ModuleType, ModuleTypeList>.find<T>();
            float floor = TerrainGenerator.getInstance().getFloorHeight();
            Module module = Module.create(near, size, type);
            for (int r = 20; r < 200; r += 5)
            for (int a = 0; a < 360; a += 30)
            {
                Vector3 p = near + Quaternion.Euler(0, a, 0) * Vector3.forward * r;
                p.y = floor;
                Vector3 hit;
                PhysicsUtil.findFloor(p + Vector3.up * 10, out hit, 256);
                if (module.canPlaceModule(hit, Vector3.up, Module.ValidSizes[size]))
                {
                    module.setPosition(new Vector3(p.x, floor, p.z));
                    module.onUserPlaced();
                    module.onBuilt();
                    return module;
                }
            }
            throw new System.Exception("no place");
        }

        [Fact]
        public void Explore()
        {
            GameRun game = newGame();
            Vector3 at = Ship.getFirstOfType<ColonyShip>()?.getPosition() ?? Vector3.zero;
            mOut.WriteLine("colony ship at " + at);
            Module solar = build<ModuleTypeSolarPanel>(at, 1);
            Module pad = build<ModuleTypeLandingPad>(solar.getPosition(), 2);
            Connection c = Connection.create(solar, pad);
            c.onUserPlaced(); c.onBuilt();
            game.Run("seconds 2");
            mOut.WriteLine("pad " + pad.getPosition() + " op=" + pad.isOperational() + " power=" + pad.isPowered() + " built=" + pad.isBuilt());
            GuiRecord first(string img) => game.Controls.First(g => g.Kind == GuiControlKind.Button && g.Image != null && g.Image.EndsWith(img));
            GuiRecord last(string img) => game.Controls.Last(g => g.Kind == GuiControlKind.Button && g.Image != null && g.Image.EndsWith(img));
            void click(GuiRecord r) { float cx = r.Rect.x + r.Rect.width / 2, cy = r.Rect.y + r.Rect.height / 2; game.Run($"move {cx} {cy}", $"click {cx} {cy}", "frames 1"); }
            void dump() { foreach (var g in game.Controls) if (g.Kind != GuiControlKind.DrawTexture) mOut.WriteLine(g.ToString()); }
            VisitorEventManager.getInstance().onEventTriggered(new VisitorEvent(TypeList<VisitorEventType, VisitorEventTypeList>.find<VisitorEventFugitives>(), 6));
            game.Run("seconds 1", "press " + StringList.get("message_incoming_transmission"), "frames 2", "press " + StringList.get("yes"), "frames 2");
            VisitorShip ship = Ship.getFirstOfType<VisitorShip>();
            mOut.WriteLine("ship " + ship);
            int coins0 = Resource.getTotalAmounts().getAmount(ResourceTypeList.CoinsInstance);
            for (int k = 0; k < 150 && !ship.isDestroyed(); k++)
            {
                game.Run("seconds 10");
                mOut.WriteLine(k + " landed=" + ship.isLanded() + " pending=" + ship.getPendingVisitorCount() + " guests=" + Character.getCountOfType<Guest>() + " coins=" + (Resource.getTotalAmounts().getAmount(ResourceTypeList.CoinsInstance) - coins0) + " prestige=" + Colony.getInstance().getPrestigeIndicator().getValue());
                foreach (Character ch in (System.Collections.Generic.List<Character>)typeof(Character).GetField("mCharacters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)) if (ch is Guest g) mOut.WriteLine("   " + g.getName() + " " + g.getState() + " cond=" + g.getCondition() + " rule=" + g.getCurrentAiRule()?.GetType().Name + " low=" + g.isLowStatus() + " " + string.Join(",", g.getIndicators().Where(i => i != null).Select(i => i.getName() + ":" + i.getValue().ToString("0.00"))));
            }
        }
    }
}
