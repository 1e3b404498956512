using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NewGameTests
    {
        /// <summary>Title -> new game -> the planet list (past the tutorial suggestion a fresh profile gets).</summary>
        static GameRun planetList(GameRun game)
        {
            game.Title().Run("press " + StringList.get("new_game"), "frames 2");
            if (game.Find(StringList.get("play_tutorial_suggestion")) != null)
            {
                game.Run("press " + StringList.get("no"), "frames 2");
            }
            Assert.NotNull(game.Find(StringList.get("select_planet")));
            return game;
        }

        /// <summary>Clicks the planet under its name label, as the player does.</summary>
        static GameRun clickPlanet(GameRun game, Planet planet)
        {
            Rect label = game.Find(planet.getName()).Rect;
            float x = label.x + label.width / 2, y = Screen.height / 2;
            return game.Run($"click {x} {y}", "seconds 1");
        }

        /// <summary>Starts on the chosen location and runs until the intro has landed the colony ship.</summary>
        static GameRun startAndLand(GameRun game)
        {
            game.Run("press " + StringList.get("start_game"), "frames 2");
            Assert.NotNull(game.Find(StringList.get("loading")));
            for (int i = 0; i < 90 && game.Hud("colonists") == null; i++)
            {
                game.Run("seconds 1");
            }
            Assert.False(CameraManager.getInstance().isCinematic());
            return game.Run("seconds 1");
        }

        /// <summary>The locked planet can't be picked, the available one can; a colony name of spaces keeps
        /// start disabled; the globe turned by dragging gives the site; the staged load builds terrain and navigation and the ship lands the planet's crew and cargo.</summary>
        [Fact]
        public void NewGameLandsTheColonyShipWithThePlanetsCrewAndResources()
        {
            GameRun game = planetList(new GameRun());
            Planet classD = PlanetList.get()[0], classF = PlanetList.get()[1];
            Assert.NotNull(game.Find(StringList.get("need_milestones", classF.getMilestonesToUnlock().ToString())));
            clickPlanet(game, classF);
            Assert.NotNull(game.Find(StringList.get("select_planet")));

            clickPlanet(game, classD);
            Assert.NotNull(game.Find(StringList.get("select_location")));
            string name = Colony.getInstance().getName();
            Assert.StartsWith(StringList.get("base") + " D", name);
            game.Run("press " + name).Run(Enumerable.Repeat("key Backspace", name.Length).ToArray()).Run("type   ");
            Assert.Equal("  ", Colony.getInstance().getName());
            Assert.False(game.Find(StringList.get("start_game")).Enabled);
            game.Run("key Backspace", "key Backspace", "type Alpha");
            Assert.True(game.Find(StringList.get("start_game")).Enabled);

            // Dragging down turns the globe north; the game starts on the site it shows.
            game.Run("drag 640 300 640 420", "frames 1");
            int latitude = Colony.getInstance().getLatitude(), longitude = Colony.getInstance().getLongitude();
            Assert.InRange(latitude, 10, 50);
            Assert.NotNull(game.Find(Util.getLocationString(latitude, longitude)));
            startAndLand(game);
            Assert.Equal((latitude, longitude), (Colony.getInstance().getLatitude(), Colony.getInstance().getLongitude()));
            Assert.Equal("Alpha", Colony.getInstance().getName());
            Character worker = Character.find(SpecializationList.find<Worker>());
            Assert.True(NavigationGraph.isExteriorLocationReachable(worker.getPosition()));
            Assert.Equal(classD.getStartingHumans().ToString(), game.Hud("colonists").Text);
            Assert.Equal(Character.getCount() - classD.getStartingHumans(), int.Parse(game.Find(StringList.get("bots")).Text));
            Assert.Equal(classD.getStartingSpecializations().Sum(s => s.getCount()), Character.getCount());

            // The cargo is laid out on the ground; the resource panel counts it.
            game.Run("key T", "frames 2");
            foreach (ResourceAmount amount in classD.getStartingResources())
            {
                Assert.Equal(amount.getAmount().ToString(), game.Find(amount.getResourceType().getName()).Text);
            }
        }

        /// <summary>Milestones unlock the other planet classes; each lands its own crew and cargo.</summary>
        [Fact]
        public void EachPlanetClassUnlockedByMilestonesLandsItsColony()
        {
            GameRun game = new GameRun().Title();
            foreach (Milestone milestone in MilestoneList.get())
            {
                Profile.getInstance().addPlanetMilestone(0, milestone);
                Profile.getInstance().addPlanetMilestone(1, milestone);
            }
            for (int i = 1; i < PlanetList.getCount(); i++)
            {
                Planet planet = PlanetList.get()[i];
                clickPlanet(planetList(game), planet);
                Assert.Equal(i, PlanetManager.getInstance().getCurrentPlanetIndex());
                startAndLand(game);
                Assert.Equal(planet.getStartingHumans(), Character.getHumanCount());
                Assert.Equal(planet.getStartingResources().getTotalAmount(), Resource.getTotalAmounts().getTotalAmount());
                GameManager.getInstance().setGameStateTitle();
            }
        }

        /// <summary>The bound camera keys, the middle button's drag and the wheel move, turn and zoom the camera within its heights (looking down more
        /// steeply higher up); the speed keys step the game clock's pace between x1 and x4; the game menu pauses it.</summary>
        [Fact]
        public void CameraKeysMoveTurnAndZoomAndSpeedKeysAndPauseRuleTheGameClock()
        {
            GameRun game = startAndLand(clickPlanet(planetList(new GameRun()), PlanetList.get()[0]));
            Transform camera = CameraManager.getInstance().getTransform();
            Vector3 start = camera.position, forward = Quaternion.Euler(0, camera.eulerAngles.y, 0) * Vector3.forward;
            float yaw = camera.eulerAngles.y;
            game.Run("keydown W", "seconds 1", "keyup W");
            Assert.True(Vector3.Dot(camera.position - start, forward) > 20);
            game.Run("keydown Q", "seconds 1", "keyup Q");
            Assert.InRange((camera.eulerAngles.y - yaw + 540) % 360 - 180, -95f, -85f);
            yaw = camera.eulerAngles.y;
            game.Run("drag 540 400 740 400 middle");
            Assert.InRange((camera.eulerAngles.y - yaw + 540) % 360 - 180, 45f, 55f);
            game.Run("keydown R", "seconds 3", "keyup R");
            float lowPitch = camera.eulerAngles.x;
            game.Run("keydown F", "seconds 3", "keyup F");
            Assert.Equal(TerrainGenerator.getInstance().getFloorHeight() + 80, camera.position.y, 1);
            Assert.True(camera.eulerAngles.x > lowPitch + 20);
            // The wheel turned forward three notches lowers it by 30.
            game.Run("scroll 640 400 -3");
            Assert.Equal(TerrainGenerator.getInstance().getFloorHeight() + 50, camera.position.y, 1);

            // The clock's pace over a second after each key, against the normal pace: plus stops at x4, minus at x1.
            Indicator clock = EnvironmentManager.getInstance().getTimeIndicator();
            float normal = 0;
            double pace(string key)
            {
                game.Run(key, "frames 1");
                float before = clock.getValue();
                game.Run("seconds 1");
                normal = normal == 0 ? clock.getValue() - before : normal;
                return System.Math.Round((clock.getValue() - before) / normal, 1);
            }
            Assert.Equal(new[] { 1, 2, 4, 4.0 }, new[] { pace("frames 0"), pace("key KeypadPlus"), pace("key KeypadPlus"), pace("key KeypadPlus") });
            Assert.NotNull(game.Find(StringList.get("speed_set") + " x4"));
            Assert.Equal(0, pace("key F10"));
            game.Run("press " + StringList.get("return_to_game"));
            Assert.Equal(new[] { 4, 2, 1, 1.0 }, new[] { pace("frames 0"), pace("key KeypadMinus"), pace("key KeypadMinus"), pace("key KeypadMinus") });
        }
    }
}
