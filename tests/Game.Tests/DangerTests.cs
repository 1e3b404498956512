using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class DangerTests
    {
        readonly ITestOutputHelper mOut;
        public DangerTests(ITestOutputHelper o) { mOut = o; }

        static GameRun newGame(int planet)
        {
            GameRun game = new GameRun().Title();
            foreach (Milestone milestone in MilestoneList.get())
            {
                Profile.getInstance().addPlanetMilestone(0, milestone);
                Profile.getInstance().addPlanetMilestone(1, milestone);
            }
            game.Run("press " + StringList.get("new_game"), "frames 2");
            if (game.Find(StringList.get("play_tutorial_suggestion")) != null)
            {
                game.Run("press " + StringList.get("no"), "frames 2");
            }
            Rect label = game.Find(PlanetList.get()[planet].getName()).Rect;
            float x = label.x + label.width / 2, y = Screen.height / 2;
            game.Run($"move {x} {y}", $"click {x} {y}", "seconds 1", "press " + StringList.get("start_game"));
            for (int i = 0; i < 90 && game.Find(StringList.get("colonists")) == null; i++)
            {
                game.Run("seconds 1");
            }
            return game.Run("seconds 1");
        }

        [Fact]
        public void ExploreMeteor()
        {
            GameRun game = newGame(2);
            mOut.WriteLine("planet " + PlanetManager.getCurrentPlanet().getName() + " meteor " + PlanetManager.getCurrentPlanet().getMeteorRisk());
            for (int k = 0; k < 10; k++)
            {
                game.Run("seconds 5");
                mOut.WriteLine("t=" + Colony.getInstance().getGameTime() + " meteors " + string.Join(",", GameObject.FindObjectsOfType<MeteorBehaviour>().Select(m => m.name + "@" + m.transform.position)));
            }
        }
    }
}
