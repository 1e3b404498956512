using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Security (intruders, guards, the security window, combat) and disasters (as each
    /// planet's risks allow).</summary>
    public class DangerTests
    {
        /// <summary>Title -> new game on this planet (every planet unlocked by milestones) -> runs until the colony ship
        /// has landed.</summary>
        static GameRun newGame(int planet)
        {
            GameRun game = new GameRun().Title();
            foreach (Milestone milestone in MilestoneList.get())
            {
                Profile.getInstance().addPlanetMilestone(0, milestone);
                Profile.getInstance().addPlanetMilestone(1, milestone);
            }
            return game.NewGame(planet);
        }

        static void link(Module a, Module b)
        {
            Connection connection = Connection.create(a, b);
            connection.onUserPlaced();
            connection.onBuilt();
        }

        /// <summary>A base beside the colony ship, powered day and night, with water, oxygen, an airlock and a control
        /// center holding a built console of this type; returns the control center.</summary>
        static Module controlCenter<T>() where T : ComponentType
        {
            Module solar = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            GameRun.Build<ModuleTypeSolarPanel>(solar.getPosition(), 1, solar);
            GameRun.Build<ModuleTypePowerCollector>(solar.getPosition(), 1, solar);
            Module oxygen = GameRun.Build<ModuleTypeOxygenGenerator>(GameRun.Build<ModuleTypeWaterExtractor>(solar.getPosition(), 0, solar).getPosition(), 0, solar);
            Module control = GameRun.Build<ModuleTypeControlCenter>(oxygen.getPosition(), 1, oxygen);
            link(GameRun.Build<ModuleTypeAirlock>(oxygen.getPosition(), 0, oxygen), control);
            GameRun.BuildComponent<T>(control, control.getPosition() + Vector3.right * 2);
            return control;
        }

        static float condition(Module module) => module.getIndicators().First(i => i.getName() == StringList.get("condition")).getValue();

        static List<Character> all(Specialization specialization) => Character.getSpecializationCharacters(specialization) ?? new List<Character>();

        /// <summary>The intruder countdown as the quicksave (F9) writes it.</summary>
        static float countdown(GameRun game)
        {
            game.Run("key F9", "frames 2");
            XmlDocument save = new XmlDocument();
            save.Load(new DirectoryInfo(SaveData.FolderName).GetFiles("*.sav").OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
            return float.Parse(save.SelectSingleNode("//time-to-next-intruder").Attributes["value"].Value);
        }

        /// <summary>Below the planet's prestige threshold the intruder countdown stands still; past it the
        /// countdown drains (4x at full prestige) and, once out, the next colonist ship brings intruders instead (2, plus
        /// the extra ones for prestige far past the threshold): they land, make for the base and, once inside, the guards
        /// (the only colonists the landing permissions let in; merchants kept off the pad) fight them.</summary>
        [Fact]
        public void IntrudersComePastThePrestigeThresholdAndGuardsFightThemInsideTheBase()
        {
            GameRun game = newGame(0);
            Module control = controlCenter<SecurityConsole>();
            GameRun.Build<ModuleTypeLandingPad>(control.getPosition(), 2, Module.findOfType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>()));
            LandingPermissions permissions = LandingShipManager.getInstance().getLandingPermissions();
            permissions.getMerchantRefBool().set(false);
            foreach (Specialization specialization in SpecializationList.getColonistSpecializations())
            {
                permissions.getSpecializationPercentage(specialization).set(specialization is Guard ? 100 : 0);
            }
            Assert.True(Colony.getInstance().getPrestigeIndicator().getRatio() < PlanetManager.getCurrentPlanet().getIntruderMinPrestige());
            float start = countdown(game.Run("seconds 30"));
            Assert.Equal(start, countdown(game));

            Colony.getInstance().addPrestige(500);
            float before = countdown(game.Run("key KeypadPlus", "key KeypadPlus", "seconds 10"));
            double time = Colony.getInstance().getGameTime();
            float left = countdown(game.Run("seconds 50"));
            Assert.True(before < start);
            Assert.InRange((before - left) / (Colony.getInstance().getGameTime() - time), 3.5, 4.5);
            for (int i = 0; i < 40 && countdown(game) >= 0; i++)
            {
                game.Run("seconds 10");
            }
            Assert.NotEmpty(all(SpecializationList.find<Guard>()));

            LandingShipManager.getInstance().trySpawnColonistShip();
            for (int i = 0; i < 60 && game.Find(StringList.get("message_intruders")) == null; i++)
            {
                game.Run("seconds 1");
            }
            Assert.NotNull(game.Find(StringList.get("message_intruders")));
            Assert.True(countdown(game) > 0);
            // Full prestige is 0.85 past the planet's 0.15: 1 + 2 + 3 extra intruders.
            Assert.Contains(all(SpecializationList.IntruderInstance).Count, new[] { 2 + 6, 4 + 6 });

            bool fought = false;
            for (int i = 0; i < 300 && !fought; i++)
            {
                game.Run("seconds 1");
                fought = all(SpecializationList.find<Guard>()).Any(g => g.isFighting() && g.getLocation() == Location.Interior && g.getFirstInteraction().getOther(g) is Guest);
            }
            Assert.True(fought);
        }

        /// <summary>The security window (F6, once a control center stands) sets the alert state; its boxes act as radio
        /// buttons (a ticked one stays ticked). With no alert, colonists run from an intruder detected inside the
        /// base (the guard's console watches it) and only guards fight; on red alert everyone goes to fight it.</summary>
        [Fact]
        public void SecurityWindowSetsTheAlertAndRedAlertSendsEveryoneToFight()
        {
            GameRun game = newGame(0);
            Module control = controlCenter<SecurityConsole>();
            for (int i = 0; i < 120 && !control.isBreathable(); i++)
            {
                game.Run("seconds 1");
            }
            Character.create(SpecializationList.find<Guard>(), control.getPosition(), Location.Interior);
            Character[] workers = { Character.create(SpecializationList.find<Worker>(), control.getPosition(), Location.Interior), Character.create(SpecializationList.find<Worker>(), control.getPosition(), Location.Interior) };
            for (int i = 0; i < 3; i++)
            {
                Character.create(SpecializationList.IntruderInstance, control.getPosition(), Location.Interior);
            }
            game.Run("frames 2", "key F6", "frames 2");
            GuiRecord box(string key) => game.Controls.First(c => c.Kind == GuiControlKind.Button && c.Tooltip == StringList.get("tooltip_" + key));
            string[] ticked() => new[] { "no_alert", "yellow_alert", "red_alert" }.Where(key => game.Controls.Any(c => c.Image == "ButtonHighlight" && c.Rect.Equals(box(key).Rect))).ToArray();
            Assert.Equal(new[] { "no_alert" }, ticked());

            for (int i = 0; i < 60 && !all(SpecializationList.IntruderInstance).Any(c => c.hasStatusFlag(Character.StatusFlagDetected)); i++)
            {
                game.Run("seconds 1");
            }
            Assert.Contains(all(SpecializationList.IntruderInstance), c => c.hasStatusFlag(Character.StatusFlagDetected));

            game.Click(box("red_alert"));
            Assert.Equal(AlertState.RedAlert, SecurityManager.getInstance().getAlertState());
            Assert.Equal(new[] { "red_alert" }, ticked());
            game.Click(box("red_alert"));
            Assert.Equal(new[] { "red_alert" }, ticked());
            Assert.False(SecurityManager.getInstance().isGoingOutsideAllowed());
            bool charged = false;
            for (int i = 0; i < 60 && !charged; i++)
            {
                game.Run("seconds 1");
                charged = workers.Any(w => w.getCurrentAiRule() is AiRuleGoFightIntruder);
            }
            Assert.True(charged);
        }

        /// <summary>Each planet's risks allow only its own storm (a sandstorm on class D, a blizzard on F, a solar
        /// flare on M); struck, it drops the game to normal speed, shows its message and rages up to full strength and
        /// down again until it ends: the storms darken the day, and every storm wears down colonists caught outside.</summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void EachPlanetsStormRagesAsItsRisksAllow(int planet)
        {
            GameRun game = newGame(planet);
            Planet current = PlanetManager.getCurrentPlanet();
            Planet.Quantity[] risks = { current.getSandstormRisk(), current.getBlizzardRisk(), current.getSolarFlareRisk() };
            Assert.Equal(new[] { planet }, Enumerable.Range(0, 3).Where(i => risks[i] != Planet.Quantity.None));
            DisasterManager disasters = DisasterManager.getInstance();
            Disaster storm = new Disaster[] { disasters.getSandstorm(), disasters.getBlizzard(), disasters.getSolarFlare() }[planet];
            Character outside = Character.find(SpecializationList.find<Worker>());
            Assert.Equal(Location.Exterior, outside.getLocation());
            float health = outside.getIndicators().First().getValue(), darkest = 1, strongest = 0;

            game.Run("key KeypadPlus", "frames 1");
            storm.trigger();
            game.Run("frames 2");
            Assert.Equal(1, TimeManager.getInstance().getTimeScale());
            Assert.NotNull(game.Find(StringList.get(new[] { "message_sandstorm_now", "message_blizzard_now", "message_solar_flare_now" }[planet])));
            Assert.Same(planet < 2 ? storm : null, disasters.getStormInProgress());
            game.Run("key KeypadPlus", "key KeypadPlus");
            for (int i = 0; i < 150 && storm.isInProgress(); i++)
            {
                game.Run("seconds 1");
                strongest = Mathf.Max(strongest, storm.getIntensity());
                darkest = Mathf.Min(darkest, EnvironmentManager.getInstance().getLightAmount());
            }
            Assert.False(disasters.anyInProgress());
            Assert.Equal(1, strongest);
            Assert.Equal(planet < 2, darkest < 0.1f);
            Assert.True(outside.getIndicators().First().getValue() < health - 0.2f);
        }

        /// <summary>The game times at which new meteors appeared while this many seconds passed.</summary>
        static List<double> meteors(GameRun game, int seconds)
        {
            HashSet<string> seen = new HashSet<string>(Object.FindObjectsOfType<MeteorBehaviour>().Select(m => m.name));
            List<double> times = new List<double>();
            for (int i = 0; i < seconds; i++)
            {
                game.Run("seconds 1");
                times.AddRange(Object.FindObjectsOfType<MeteorBehaviour>().Where(m => seen.Add(m.name)).Select(m => Colony.getInstance().getGameTime()));
            }
            return times;
        }

        /// <summary>Meteors fall as the planet's risk allows: every 30 s on class D (low risk), none on class F; one
        /// that strikes a building wrecks it (condition 0) and says so.</summary>
        [Fact]
        public void MeteorsFallAsThePlanetsRiskAllowsAndWreckWhatTheyHit()
        {
            GameRun game = newGame(1);
            Assert.Empty(meteors(game, 40));

            game = newGame(0);
            Assert.Equal(Planet.Quantity.Low, PlanetManager.getCurrentPlanet().getMeteorRisk());
            List<double> times = meteors(game, 65);
            Assert.InRange(times[1] - times[0], 29, 31);
            Module panel = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            for (int i = 0; i < 30 && condition(panel) > 0; i++)
            {
                MeteorManager.getInstance().spawnMeteor(panel.getPosition());
                game.Run("seconds 4");
            }
            Assert.Equal(0, condition(panel));
            Assert.NotNull(game.Find(StringList.get("message_meteor_hit", panel.getName())));
        }

        /// <summary>Drops a meteor on the spot and runs until it is gone or has landed; true when it went in the air.</summary>
        static bool shotDown(GameRun game, Vector3 target)
        {
            MeteorManager.getInstance().spawnMeteor(target);
            MeteorBehaviour meteor = Object.FindObjectsOfType<MeteorBehaviour>().OrderBy(m => m.transform.position.y).Last();
            for (int i = 0; i < 250 && meteor != null && meteor.transform.position.y > target.y + 0.5f; i++)
            {
                game.Run("frames 1");
            }
            return meteor == null;
        }

        /// <summary>On class M (high risk) meteors fall every 15 s. The anti-meteor laser shoots down meteors only once
        /// the telescope, operated from its console by the engineer, gives a chance to see them coming (its size's 0.6,
        /// shown by the laser); every shot drains the laser's charge.</summary>
        [Fact]
        public void AntiMeteorLaserShootsDownMeteorsTheTelescopeSees()
        {
            GameRun game = newGame(2);
            controlCenter<TelescopeConsole>();
            Module panel = Module.findOfType(TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeSolarPanel>());
            GameRun.Build<ModuleTypeTelescope>(panel.getPosition(), 2, panel);
            Module laser = GameRun.Build<ModuleTypeAntiMeteorLaser>(panel.getPosition(), 1, panel);
            Indicator chance = laser.getIndicators().First(i => i.getName() == StringList.get("laser_chance"));
            Indicator charge = laser.getIndicators().First(i => i.getName() == StringList.get("laser_charge"));
            // Meteors are aimed at open ground within the laser's reach, away from the base.
            Vector3 aim = laser.getPosition() + (laser.getPosition() - panel.getPosition()).normalized * 60;
            game.Run("seconds 2");
            Assert.Equal(0, chance.getValue());
            Assert.False(shotDown(game, aim));

            List<double> times = meteors(game, 35);
            Assert.InRange(times[1] - times[0], 14, 16);
            for (int i = 0; i < 20 && chance.getValue() == 0; i++)
            {
                game.Run("seconds 10");
            }
            Assert.Equal(0.6f, chance.getValue(), 3);
            bool any = false;
            for (int i = 0; i < 10 && !any; i++)
            {
                float before = charge.getValue();
                any = shotDown(game, aim);
                Assert.True(!any || charge.getValue() < before);
                game.Run("seconds 30");
            }
            Assert.True(any);
        }

        /// <summary>On class S a strike wrecks the building it hits and says so, unless an operational lightning rod
        /// within its reach takes it: then the strike lands on the rod, which charges its grid's power collector. The
        /// storm's strikes come on their own once its intensity (the cloud cover) passes one half, about 236 s in.</summary>
        [Fact]
        public void LightningStrikesWreckBuildingsUnlessALightningRodTakesThem()
        {
            GameRun game = newGame(3);
            ThunderstormManager storm = ThunderstormManager.getInstance();
            Module panel = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            storm.spawnThunder(panel.getPosition());
            game.Run("seconds 1");
            Assert.Equal(0, condition(panel));
            Assert.NotNull(game.Find(StringList.get("message_lightning_strike", panel.getName())));

            Module collector = GameRun.Build<ModuleTypePowerCollector>(panel.getPosition(), 0, panel);
            Module rod = GameRun.Build<ModuleTypeLightningRod>(collector.getPosition(), 0, collector);
            Assert.True((rod.getPosition() - collector.getPosition()).magnitude < rod.getActionRadius());
            game.Run("seconds 1");
            storm.spawnThunder(collector.getPosition());
            game.Run("seconds 6");
            ThunderBehaviour strike = Object.FindObjectsOfType<ThunderBehaviour>().Single(t => t.name == "Thunder 2");
            Assert.Equal(rod.getPosition().x, strike.transform.position.x, 1);
            Assert.Equal(1, condition(collector));
            Assert.True(collector.getPowerStorageIndicator().getValue() > 0);

            Assert.DoesNotContain(Object.FindObjectsOfType<ThunderBehaviour>(), t => t.name == "Thunder 3");
            game.Run("key KeypadPlus", "key KeypadPlus");
            while (Object.FindObjectsOfType<ThunderBehaviour>().All(t => t.name != "Thunder 3"))
            {
                Assert.True(Colony.getInstance().getGameTime() < 300);
                game.Run("frames 10");
            }
            Assert.InRange(Colony.getInstance().getGameTime(), 236, 260);
            Assert.True(EnvironmentManager.getInstance().getCloudCoverIndicator().getValue() > 0.5f);
        }
    }
}
