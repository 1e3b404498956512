/*
 * Drives the challenge menu with GameRun script lines. challengeList opens the list from the
 * title, row finds a row's button from where its label sits, pick clicks inside that button, and
 * start waits past the loading screen and enters the game. The first test checks a locked entry, a
 * built-in challenge's starting state, and a failure forced by rewriting the saved clock. The
 * second writes two challenge files into the extra challenges folder, then checks that one is
 * refused and the other is won and marked completed.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChallengeTests
    {
        /// <summary>
        /// Two frames follow each press so that Controls holds the screen the press led to.
        /// </summary>
        static GameRun challengeList(GameRun game) =>
            game.Title().Run("press " + StringList.get("challenges"), "frames 2", "press " + StringList.get("no"), "frames 2");

        /// <summary>The list's row button that shows this name.</summary>
        static GuiRecord row(GameRun game, string name) =>
            game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Rect.y <= game.Controls.First(l => l.Kind == GuiControlKind.Label && l.Text.StartsWith(name)).Rect.y);

        static GameRun pick(GameRun game, string name)
        {
            Rect r = row(game, name).Rect;
            // Clicks 10 pixels in from the row button's top-left corner rather than at its middle,
            // which is where GameRun.Click would click.
            return game.Run($"click {(int)r.x + 10} {(int)r.y + 10}", "frames 2");
        }

        /// <summary>Past the challenge's loading screen (it waits for a key) into the game.</summary>
        static GameRun start(GameRun game)
        {
            // The wait is capped at 30 seconds' worth of frames at the host's rate. Space is sent
            // whether or not the prompt appeared.
            for (int i = 0; i < 30 * Player.Host.FramesPerSecond && game.Find(StringList.get("press_any_key")) == null; i++)
            {
                game.Run("frames 1");
            }
            return SaveTests.inGame(game.Run("key Space"));
        }

        /// <summary>The locked challenge can't be picked; Mining Station Alpha starts with its crew, cargo and
        /// rules and tracks its objectives; saved and continued past its ten days, it fails.</summary>
        [Fact]
        public void MiningStationAlphaTracksItsObjectivesAndFailsPastItsTimeLimit()
        {
            GameRun game = challengeList(new GameRun());
            string name = StringList.get("mining_station_alpha_name");
            // The locked row's tooltip names Mining Station Alpha as the challenge it requires.
            // Clicking that row leaves the selection screen up.
            Assert.Equal(StringList.get("challenge_requires", name), row(game, StringList.get("starport_atlantis_name")).Tooltip);
            pick(game, StringList.get("starport_atlantis_name"));
            Assert.NotNull(game.Find(StringList.get("select_challenge")));
            pick(game, name);
            Assert.NotNull(game.Find(StringList.get("mining_station_alpha_objective")));
            start(game).Run("seconds 20");

            Assert.Equal("3", game.Find(StringList.get("bots")).Text);
            Assert.NotNull(Character.find(SpecializationList.find<Driller>()));
            Assert.Equal(40, Resource.getTotalAmounts().getAmount(ResourceTypeList.MetalInstance));
            Assert.False(LandingShipManager.getInstance().getLandingPermissions().areVisitorsAllowed());
            // The day counter shows day 0 after 20 seconds of play.
            Assert.Contains(game.Controls, c => c.Text == "0" + StringList.get("charts_day_initial"));
            Assert.NotNull(game.Find(StringList.get("mining_station_alpha_objective")));
            Assert.Equal(ChallengeStatus.InProgress, ChallengeManager.getInstance().getChallengeStatus());

            // A save whose clock is one second past the ten days.
            double late = 10 * EnvironmentManager.getInstance().getTime1Day() + 1;
            // F10 opens the menu; the game is saved, then exited to the title with the quit
            // confirmed.
            game.Run("key F10", "press " + StringList.get("save_game"), "frames 2", "key F10", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes"));
            string path = SaveData.FolderName + "/save1.sav";
            // Only the game-time attribute is rewritten. For example, with a day of D seconds, the
            // save reloads at 10·D + 1.
            File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), "game-time value=\"[^\"]*\"", "game-time value=\"" + late + "\""));
            start(game.Title().Run("press " + StringList.get("continue_game"))).Run("seconds 3");
            // The upper bound leaves room for the three seconds run after loading.
            Assert.InRange(Colony.getInstance().getGameTime(), late, late + 10);
            Assert.NotNull(game.Find(StringList.get("challenge_failed_title")));
            // A failed challenge is not recorded as completed in the profile.
            Assert.False(Profile.getInstance().isChallengeCompleted("mining_station_alpha"));
            game.Run("press " + StringList.get("challenge_quit"), "frames 2").Title();
        }

        /// <summary>A challenge from the player's folder: one with a wrong value is listed with its error and can't be
        /// picked; one whose objectives are met wins, is recorded and shows as completed.</summary>
        [Fact]
        public void PlayersChallengeIsWonOnceItsObjectivesAreMetAndAFaultyOneIsRefused()
        {
            GameRun game = new GameRun();
            Directory.CreateDirectory(Challenge.ExtraChallengesFolder);
            // Needs a population of 7 and 35 Metal, with a time limit value of 1.
            string objectives = "<objective type=\"ReachPopulation\" value=\"7\"/><objective type=\"AccumulateResources\" param=\"Metal\" value=\"35\"/><objective type=\"TimeLimit\" value=\"1\"/>";
            File.WriteAllText(Challenge.ExtraChallengesFolder + "/challenge_quick.xml", "<challenge difficulty=\"1\"><starting_location planet_class=\"D\"/><objectives>" + objectives + "</objectives></challenge>");
            // The same objectives with Gold as the resource, and no difficulty or starting
            // location.
            File.WriteAllText(Challenge.ExtraChallengesFolder + "/challenge_wrong.xml", "<challenge><objectives>" + objectives.Replace("Metal", "Gold") + "</objectives></challenge>");

            // Scrolls the list so that the player's challenges come into view.
            challengeList(game).Run("scroll 640 300 10");
            GuiRecord wrong = row(game, StringList.get("wrong_name") + " - ERROR");
            Assert.False(wrong.Enabled);
            Assert.Contains("Invalid AccumulateResources value 'Gold'", wrong.Tooltip);

            start(pick(game, StringList.get("quick_name")));
            // At most 60 game seconds. Until the done window shows, the status must stay in
            // progress at every step.
            for (int i = 0; i < 60 && game.Find(StringList.get("challenge_done_title")) == null; i++)
            {
                Assert.Equal(ChallengeStatus.InProgress, ChallengeManager.getInstance().getChallengeStatus());
                game.Run("seconds 1");
            }
            Assert.NotNull(game.Find(StringList.get("quick_done")));
            // Winning pauses time and records the challenge in the profile; Continue resumes play
            // and closes the window.
            Assert.True(TimeManager.getInstance().isPaused());
            Assert.True(Profile.getInstance().isChallengeCompleted("quick"));
            game.Run("press " + StringList.get("challenge_continue"), "frames 2");
            Assert.False(TimeManager.getInstance().isPaused());
            Assert.Null(game.Find(StringList.get("challenge_done_title")));

            game.Run("key F10", "press " + StringList.get("exit_game"), "frames 2", "press " + StringList.get("yes"));
            challengeList(game).Run("scroll 640 300 10");
            Rect quick = row(game, StringList.get("quick_name")).Rect;
            // The completed mark counts only if it is drawn within the row's vertical span.
            Assert.Contains(game.Controls, c => c.Image == ResourceList.getInstance().ChallengeCompleted.name && c.Rect.y > quick.y && c.Rect.y < quick.y + quick.height);
        }
    }
}
