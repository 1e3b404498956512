using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class LifeTests
    {
        readonly ITestOutputHelper mOut;
        public LifeTests(ITestOutputHelper o) { mOut = o; }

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

        void dump()
        {
            mOut.WriteLine("t=" + Colony.getInstance().getGameTime() + " scale=" + TimeManager.getInstance().getTimeScale());
            foreach (Character c in (System.Collections.Generic.List<Character>)typeof(Character).GetField("mCharacters", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))
            {
                mOut.WriteLine(c.getName() + " " + c.getState() + " " + c.getLocation() + " rule=" + c.getCurrentAiRule()?.GetType().Name + " pos=" + c.getPosition() + " loaded=" + c.getLoadedResource()?.getResourceType().GetType().Name + " " + string.Join(",", c.getIndicators().Where(i => i != null).Select(i => i.getName() + ":" + i.getValue().ToString("0.00"))));
            }
        }

        [Fact]
        public void Explore()
        {
            GameRun game = newGame();
            dump();
            for (int i = 0; i < 6; i++) { game.Run("seconds 100"); dump(); }
        }
    }
}
