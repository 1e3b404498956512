using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial's stages advance as the player does what each asks.</summary>
    public class TutorialTests
    {
        static readonly Vector3 Oxygen = new Vector3(939, 0, 951), Solar = new Vector3(919, 0, 950);

        /// <summary>Waits for the stage's message window (its title), then clicks OK.</summary>
        static GameRun message(GameRun game, string stage)
        {
            string title = StringList.get("tutorial_" + stage + "_title");
            for (int i = 0; i < 120 && game.Find(title) == null; i++)
            {
                game.Run("seconds 5");
            }
            Assert.NotNull(game.Find(title));
            return game.Run("press " + StringList.get("ok"), "frames 3");
        }

        static GameRun click(GameRun game, Vector3 p)
        {
            p.y = TerrainGenerator.getInstance().getFloorHeight();
            return game.ClickAt(p, 20);
        }

        /// <summary>Build -> interior/exterior -> the module type's button -> a click on the ground.</summary>
        static GameRun build<T>(GameRun game, Vector3 p) where T : ModuleType
        {
            ModuleType type = ModuleTypeList.find<T>();
            game.Click(game.Hud("build")).Click(game.Hud(type.isExterior() ? "build_exterior" : "build_interior"));
            return click(game.Click(game.Controls.Last(c => c.Tooltip == "(Build)" + type.GetType().Name)), p);
        }

        /// <summary>Title -> tutorial -> welcome -> the camera stage, done with the move and turn keys -> structures.</summary>
        static GameRun structures()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("tutorial"), "frames 2");
            message(message(game, "welcome"), "camera");
            Assert.Contains(StringList.get("tutorial_pending"), game.Find(StringList.get("tutorial_task_rotate_camera")).Text);
            game.Run("keydown W", "frames 5", "keyup W", "keydown Q", "frames 10", "keyup Q");
            return message(game, "structures");
        }

        [Fact]
        public void StagesAdvanceAsThePlayerBuildsAndLinks()
        {
            GameRun game = structures();
            message(build<ModuleTypeOxygenGenerator>(game, Oxygen), "power");
            message(build<ModuleTypeSolarPanel>(game, Solar), "connections");
            Assert.True(Profile.getInstance().isTutorialPlayed());

            // Select one module, then the other; the link button between them lays the corridor (a colonist standing
            // on a module takes the click, so the player clicks again a little aside).
            for (int i = 0; i < 10 && game.Hud("tooltip_link") == null; i++)
            {
                Vector3 aside = Quaternion.Euler(0, 70 * i, 0) * Vector3.forward * (i == 0 ? 0 : 2.5f);
                if (i > 0)
                {
                    game.Run("key Escape", "frames 2");
                }
                click(click(game, Oxygen + aside), Solar + aside);
            }
            game.Click(game.Hud("tooltip_link")).Run("seconds 4");
            Assert.NotNull(game.Find(StringList.get("tutorial_increase_speed")));
            // Once faster (the speed toast shows for 3 s first), the prompt turns to waiting for construction.
            game.Run("key KeypadPlus", "seconds 3.2");
            Assert.NotNull(game.Find(StringList.get("tutorial_waiting_for_construction")));
            message(game, "water");
        }

        /// <summary>A module type with a marked spot is refused anywhere else, and the stage waits for it.</summary>
        [Fact]
        public void PresetModuleIsRefusedAwayFromItsSpot()
        {
            GameRun game = structures();
            build<ModuleTypeOxygenGenerator>(game, Oxygen + new Vector3(8, 0, 0));
            Assert.NotNull(game.Find(StringList.get("hint_placement_invalid")));
            game.Run("seconds 3.2");
            Assert.Contains(StringList.get("tutorial_pending"), game.Find(ModuleTypeList.find<ModuleTypeOxygenGenerator>().getName()).Text);
            message(build<ModuleTypeOxygenGenerator>(game, Oxygen), "power");
        }
    }
}
