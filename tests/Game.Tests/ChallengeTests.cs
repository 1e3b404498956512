using System;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChallengeTests
    {
        [Fact]
        public void Probe()
        {
            GameRun game = new GameRun().Title().Run("press " + StringList.get("challenges"), "frames 2", "press " + StringList.get("no"), "seconds 2", "click 630 216", "seconds 10", "key Space", "seconds 25");
            Console.Error.WriteLine("t=" + Colony.getInstance().getGameTime() + " day=" + EnvironmentManager.getInstance().getTime1Day() + " tod=" + EnvironmentManager.getInstance().getTimeOfDay());
            game.Run("press menu_speed", "frames 2", "press menu_faster", "frames 2", "press menu_faster", "seconds 100");
            Console.Error.WriteLine("t=" + Colony.getInstance().getGameTime() + " day=" + EnvironmentManager.getInstance().getTime1Day() + " tod=" + EnvironmentManager.getInstance().getTimeOfDay() + " scale=" + TimeManager.getInstance().getTimeScale()+ " dt=" + Time.deltaTime );
        }
    }
}
