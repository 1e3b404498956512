using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        /// <summary>Runs frames until the game state has loaded and draws its panel, past the intro.</summary>
        internal static GameRun inGame(GameRun game)
        {
            for (int i = 0; i < 60 * Player.Host.FramesPerSecond && (game.Hud("colonists") == null || CameraManager.getInstance().isCinematic()); i++)
            {
                game.Run("frames 1");
            }
            Assert.NotNull(game.Hud("colonists"));
            return game;
        }

        static double sum(ICollection<Indicator> indicators) => indicators.Where(i => i != null).Sum(i => i.getValue());

        /// <summary>The colony as the game's objects hold it: name, clock, camera, characters and their indicators,
        /// resources, ships and the solar panel's state and indicators.</summary>
        static Dictionary<string, double> colony()
        {
            Vector3 camera = CameraManager.getInstance().getPosition();
            Module panel = Module.findOfType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>());
            Dictionary<string, double> state = new Dictionary<string, double> {
                [Colony.getInstance().getName()] = Colony.getInstance().getLongitude(), ["time"] = Colony.getInstance().getGameTime(),
                ["camera x"] = camera.x, ["camera z"] = camera.z, ["ships"] = Ship.getCountOfType<Ship>(), ["modules"] = Module.getModuleCount(),
                ["panel"] = (panel.isBuilt() ? 10 : 0) + sum(panel.getIndicators()) };
            foreach (Character character in SpecializationList.get().SelectMany(s => Character.getSpecializationCharacters(s) ?? new List<Character>()))
            {
                state[character.getName()] = sum(character.getIndicators());
            }
            foreach (ResourceAmount amount in Resource.getTotalAmounts())
            {
                state[amount.getResourceType().getName()] = amount.getAmount();
            }
            return state;
        }

        /// <summary>Saves from the game menu; the game is paused while the menu is open, so the state read there is the
        /// state written.</summary>
        static Dictionary<string, double> save(GameRun game, string name)
        {
            game.Run("key F10");
            Dictionary<string, double> state = colony();
            game.Run("press " + StringList.get("save_game"), "frames 2");
            Assert.NotNull(game.Find(StringList.get("saving_game") + ": " + name));
            return state;
        }

        static void assertRestored(Dictionary<string, double> saved)
        {
            Dictionary<string, double> loaded = colony();
            Assert.Equal(saved.Keys.OrderBy(k => k), loaded.Keys.OrderBy(k => k));
            Assert.All(saved, pair => Assert.True(Math.Abs(loaded[pair.Key] - pair.Value) < 0.1, pair.Key + ": " + pair.Value + " saved, " + loaded[pair.Key] + " loaded"));
        }

        static GameRun exitToTitle(GameRun game) =>
            game.Run("key F10", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes")).Title();

        /// <summary>Two saves from the game menu; continue loads the newest valid one, skipping an unreadable
        /// file; the load list marks that file invalid, deletes it on confirmation and loads the older save.</summary>
        [Fact]
        public void SaveFromTheMenuThenContinueAndLoadGameRestoreTheColony()
        {
            GameRun game = new GameRun().Title().NewGame().Run("seconds 20");
            // A solar panel placed beside the ship, as the build menu does; saved half built, then built by the bots.
            ModuleType solar = TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>();
            Module panel = Module.create(Ship.getFirstOfType<ColonyShip>().getPosition() + new Vector3(20f, 0f, 0f), solar.getDefaultSize(), solar);
            panel.onUserPlaced();
            for (int i = 0; i < 300 && sum(panel.getIndicators()) < 0.3; i++)
            {
                game.Run("frames 10");
            }
            Dictionary<string, double> first = save(game.Run("keydown W", "frames 10", "keyup W"), "save1");
            Dictionary<string, double> second = save(game.Run("seconds 30"), "save2");
            Assert.NotEqual(first["time"], second["time"]);

            exitToTitle(game);
            File.WriteAllText(SaveData.FolderName + "/broken.sav", "not a saved game");
            inGame(game.Run("press " + StringList.get("continue_game")));
            assertRestored(second);

            exitToTitle(game).Run("press " + StringList.get("load_game"), "frames 2");
            GuiRecord[] rows = game.Controls.Where(c => c.Kind == GuiControlKind.Button && c.Text.Contains(" - ")).ToArray();
            Assert.Equal(new[] { "broken", "save2", "save1" }, rows.Select(r => r.Text.Split(" - ")[1]));
            Assert.True(!rows[0].Enabled && rows[0].Text.EndsWith("(invalid)") && rows[2].Enabled && rows[2].Text.StartsWith(Colony.getInstance().getName()));
            GuiRecord delete = game.Controls.First(c => c.Image == "Colored Cancel" && c.Rect.y > rows[0].Rect.y && c.Rect.y < rows[0].Rect.y + rows[0].Rect.height);
            game.Run($"click {(int)delete.Rect.x + 1} {(int)delete.Rect.y + 1}", "frames 2", "press " + StringList.get("yes"), "frames 2");
            Assert.False(File.Exists(SaveData.FolderName + "/broken.sav"));
            Assert.Null(game.Find("broken"));
            inGame(game.Run("press save1"));
            assertRestored(first);
        }
    }
}
