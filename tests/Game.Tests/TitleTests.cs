using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TitleTests
    {
        /// <summary>The controls on the row of the label with this string's text: a setting's name, "-", value, "+";
        /// an action's name, main and alternative binding.</summary>
        static GuiRecord[] row(GameRun game, string key)
        {
            float y = game.Find(StringList.get(key)).Rect.y;
            return game.Controls.Where(c => c.Rect.y == y).ToArray();
        }

        static GameRun click(GameRun game, GuiRecord control, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                game.Click(control);
            }
            return game;
        }

        static string[] values(GameRun game) =>
            new[] { "resolution", "quality", "anti_aliasing", "sfx_volume", "music_volume" }.Select(k => row(game, k)[2].Text).ToArray();

        /// <summary>Changed settings apply at once, are saved on leaving and are read back by a restarted game;
        /// values wrap at both ends of their range.</summary>
        [Fact]
        public void SettingsPersistInTheProfileAcrossARestart()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("settings"), "seconds 2");
            Assert.Equal("1280x720", values(game)[0]);
            // Language + (first: a language switch resets the other rows) loads the next built-in language, its own name
            // and the rest from English (a worker is no bot); - goes back.
            click(game, row(game, "language")[3]);
            Assert.Equal(("de", "Deutsch"), (Profile.getInstance().getLanguage(), row(game, "language")[2].Text));
            Assert.Equal(StringList.get("specialization_worker"), SpecializationList.find<Worker>().getName(Human.Gender.Male));
            click(game, row(game, "language")[1]);
            Assert.Equal(("en", "English"), (Profile.getInstance().getLanguage(), row(game, "language")[2].Text));
            click(game, row(game, "resolution")[3]);
            click(game, row(game, "quality")[3]);
            click(game, row(game, "anti_aliasing")[3]);
            click(game, row(game, "sfx_volume")[3], 3);
            click(game, row(game, "music_volume")[1]);
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            Assert.Equal(0f, AudioPlayer.getInstance().getSfxVolume());
            game.Run("press " + StringList.get("back"), "seconds 1");
            Assert.Equal(1366, Screen.width);
            Assert.NotNull(game.Find(StringList.get("new_game")));

            game = new GameRun(restart: true);
            Assert.Equal(1280, Screen.width);
            game.Title().Run("press " + StringList.get("settings"), "seconds 2");
            Assert.Equal((1366, 768), (Screen.width, Screen.height));
            Assert.Equal(new[] { "1366x768", StringList.get("quality_2"), StringList.get("anti_aliasing_on"), "0", "7" }, values(game));

            // Back to the defaults the other tests start from, wrapping the volume down past 0.
            click(game, row(game, "resolution")[1]);
            click(game, row(game, "quality")[1]);
            click(game, row(game, "anti_aliasing")[1]);
            click(game, row(game, "sfx_volume")[1], 3);
            click(game, row(game, "music_volume")[3]);
            Assert.Equal(new[] { "1280x720", StringList.get("quality_1"), StringList.get("anti_aliasing_off"), "8", "8" }, values(game));
            game.Run("press " + StringList.get("back"), "seconds 1");
            Assert.Equal(1280, Screen.width);
        }

        /// <summary>A control rebound on the controls screen takes its key from every other action, an invalid
        /// key is ignored and Escape clears a mapping; the bindings are saved, a restarted game moves the camera with the
        /// new key only, and the confirmed reset restores the defaults.</summary>
        [Fact]
        public void ReboundControlIsSavedAndMovesTheCamera()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("settings"), "seconds 2", "press " + StringList.get("controls"), "seconds 2");
            try
            {
                click(game, row(game, "action_type_camera_move_forward")[1]);
                Assert.NotNull(game.Find(StringList.get("input_action_text")));
                game.Run("key PageUp", "frames 2");
                Assert.NotNull(game.Find(StringList.get("input_action_text")));
                game.Run("key Q", "frames 2");
                Assert.Null(game.Find(StringList.get("input_action_text")));
                click(game, row(game, "action_type_camera_move_forward")[2]).Run("key Escape", "frames 2");
                Assert.Equal(new[] { "Q", "", "" }, new[] { row(game, "action_type_camera_move_forward")[1].Text,
                    row(game, "action_type_camera_move_forward")[2].Text, row(game, "action_type_camera_rotate_left")[1].Text });
                game.Run("press " + StringList.get("back"), "seconds 1");
                Assert.NotNull(game.Find(StringList.get("settings")));

                game = new GameRun(restart: true).Title().NewGame();
                Transform camera = CameraManager.getInstance().getCamera().transform;
                Vector3 start = camera.position;
                game.Run("keydown W", "seconds 1", "keyup W", "keydown UpArrow", "seconds 1", "keyup UpArrow");
                Assert.Equal(start, camera.position);
                game.Run("keydown Q", "seconds 1", "keyup Q");
                Assert.True(Vector3.Dot(camera.position - start, Quaternion.Euler(0f, camera.eulerAngles.y, 0f) * Vector3.forward) > 1f);

                // The reset button, below the list's last row, asks first: "no" keeps the binding, "yes" resets all.
                game.Run("key Escape", "frames 2", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes"), "seconds 2",
                    "press " + StringList.get("settings"), "seconds 1", "press " + StringList.get("controls"), "seconds 1");
                Rect list = row(game, "action_type_camera_move_forward")[1].Rect;
                foreach ((string answer, string forward, string left) in new[] { ("no", "Q", ""), ("yes", "W", "Q") })
                {
                    click(game.Run($"scroll {list.x} {list.y} 100", "frames 1"), game.Controls.Single(c => c.Image != null && c.Image.EndsWith("Reload")));
                    game.Run("press " + StringList.get(answer), "frames 2", $"scroll {list.x} {list.y} -100", "frames 1");
                    Assert.Equal(new[] { forward, left }, new[] { row(game, "action_type_camera_move_forward")[1].Text, row(game, "action_type_camera_rotate_left")[1].Text });
                }
            }
            finally
            {
                KeyBindingManager.getInstance().resetDefaults();
                Profile.getInstance().save();
            }
        }

        /// <summary>As the game runs, the offline interface checks one achievement a tick and records the
        /// landing on the first planet in the profile; the achievements screen shows it unlocked, also after a restart.</summary>
        [Fact]
        public void LandingIsRecordedAndShownOnTheAchievementsScreen()
        {
            GameRun game = new GameRun().Title().NewGame().Run("seconds " + (AchievementList.getCount() + 1));
            game.Run("press " + StringList.get("game_menu"), "frames 2", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes"), "seconds 2");
            void shown(GameRun run)
            {
                run.Run("press " + StringList.get("achievements"), "seconds 1");
                Assert.Contains(run.Controls, c => c.Image == "achievement_desert_landing");
                Assert.Contains(run.Controls, c => c.Image == "achievement_overpopulation_locked");
                Assert.Equal(AchievementList.getCount(), run.Controls.Count(c => c.Image != null && c.Image.StartsWith("achievement_")));
                run.Run("press " + StringList.get("back"), "seconds 1");
                Assert.NotNull(run.Find(StringList.get("new_game")));
            }
            shown(game);
            // Saved with the profile as it is earned, the record outlasts a restart.
            shown(new GameRun(restart: true).Title());
        }

        /// <summary>On the title: the credits scroll up and go back; switch planet cycles through the planets and
        /// rebuilds the title scene; the planet is kept between title screens, a restart takes the latest save's (else 0).</summary>
        [Fact]
        public void CreditsScrollAndSwitchPlanetCyclesTheTitleScene()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("credits"), "frames 2");
            float top = game.Find(StringList.get("credits")).Rect.y;
            Assert.True(top > Screen.height * 0.9f);
            game.Run("seconds 2");
            Assert.True(game.Find(StringList.get("credits")).Rect.y < top - Screen.height * 0.05f);
            game.Run("press " + StringList.get("back"), "seconds 1");

            int count = PlanetList.getCount();
            for (int i = 1; i <= count; i++)
            {
                game.Run("press " + StringList.get("switch_planet"), "frames 2");
                Assert.Equal(i % count, PlanetManager.getInstance().getCurrentPlanetIndex());
                Assert.Single(Object.FindObjectsOfType<GameObject>(), o => o.name == "TitleScene");
            }
            game.Run("press " + StringList.get("switch_planet"), "frames 2", "press " + StringList.get("settings"), "seconds 1", "press " + StringList.get("back"), "seconds 1");
            Assert.Equal(1, PlanetManager.getInstance().getCurrentPlanetIndex());
            new GameRun().Title();
            Assert.Equal(SaveData.getMostRecentSave()?.getPlanetIndex() ?? 0, PlanetManager.getInstance().getCurrentPlanetIndex());
        }

        /// <summary>In the game: the menu's exit prompt pauses the game; "no" resumes it, "yes" ends the colony
        /// and returns to the title.</summary>
        [Fact]
        public void ExitPromptPausesAndReturnsToTheTitle()
        {
            GameRun game = new GameRun().Title().NewGame();
            game.Run("press " + StringList.get("game_menu"), "frames 2", "press " + StringList.get("exit_game"), "frames 2");
            Assert.NotNull(game.Find(StringList.get("confirm_exit")));
            Assert.True(TimeManager.getInstance().isPaused());
            game.Run("press " + StringList.get("no"), "frames 2");
            Assert.Null(game.Find(StringList.get("confirm_exit")));
            Assert.False(TimeManager.getInstance().isPaused());

            game.Run("key Escape", "frames 2", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes"), "seconds 2");
            Assert.NotNull(game.Find(StringList.get("new_game")));
            Assert.Equal(0, Character.getCount());
        }
    }
}
