using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        /// <summary>Start and quit from the title: logo, then the title menu; quit ends the run cleanly.</summary>
        [Fact]
        public void StartShowsLogoThenTitleMenuAndQuitEndsTheRun()
        {
            GameRun game = new GameRun().Run("seconds 3");
            Assert.Contains(game.Controls, c => c.Kind == GuiControlKind.DrawTexture && c.Image == ResourceList.getInstance().TextureCompanyLogo.name);
            Assert.Null(game.Find(StringList.get("new_game")));

            game.Title();
            foreach (string key in new[] { "new_game", "continue_game", "load_game", "tutorial", "challenges", "settings", "quit", "credits", "switch_planet", "achievements" })
            {
                GuiRecord button = game.Find(StringList.get(key));
                Assert.True(button?.Kind == GuiControlKind.Button, key + " button missing:\n" + string.Join("\n", game.Controls));
                // A fresh profile folder has no saves: continue and load are disabled.
                Assert.Equal(key != "continue_game" && key != "load_game", button.Enabled);
            }

            game.Run("press " + StringList.get("quit"));
            Assert.True(game.Host.Finished);
            Assert.Equal(0, game.Host.ExitCode);
        }
    }
}
