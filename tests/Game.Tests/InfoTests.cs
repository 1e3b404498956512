using System.Collections.Generic;
using System.Linq;
using Planetbase;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Techs and milestones, and the information windows.</summary>
    public class InfoTests
    {
        /// <summary>A solar panel powering a landing pad beside the colony ship, operating after a second.</summary>
        static void landingPad(GameRun game)
        {
            Module solar = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            GameRun.Build<ModuleTypeLandingPad>(solar.getPosition(), 2, solar);
            game.Run("seconds 1");
        }

        static GuiRecord button(GameRun game, string image) => game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Image == image);

        static bool ticked(GameRun game, GuiRecord checkbox) => game.Controls.Any(c => c.Image == "ButtonHighlight" && c.Rect.Equals(checkbox.Rect));

        /// <summary>A merchant with techs lands; the player moves one of its techs into the trade (trade
        /// refused while the base offers nothing), offers goods until the value is covered and trades: the tech is
        /// acquired, its message opens the techs window, which shows it enabled and the others disabled.</summary>
        [Fact]
        public void TechBoughtFromAMerchantIsAcquiredAndShownInTheTechsWindow()
        {
            GameRun game = new GameRun().Title().NewGame();
            landingPad(game);
            // Merchants come in random trades: the first that offers one of the cheaper techs.
            MerchantShip ship = null;
            Tech tech = null;
            for (int i = 0; i < 50 && tech == null; i++)
            {
                ship?.destroy();
                LandingShipManager.getInstance().trySpawnMerchantShip();
                ship = Ship.getFirstOfType<MerchantShip>();
                tech = TechList.get().FirstOrDefault(t => t.getValue() == 200 && ship.getProductAmounts().getProductCount(new ProductTech(t)) > 0);
            }
            for (int i = 0; i < 60 && !ship.canTrade(); i++)
            {
                game.Run("seconds 1");
            }
            CameraManager.getInstance().scrollToPosition(ship.getPosition());
            game.Run("seconds 2").ClickAt(ship.getPosition());
            Assert.NotNull(game.Find(StringList.get("trading")));

            game.Click(button(game, tech.getIcon().name));
            Assert.False(button(game, ResourceList.StaticIcons.Trade.name).Enabled);
            // Medical supplies first (the most value for the ship's cargo space), then metal.
            int supplies = Resource.calculateTradeableCounts().getAmount(ResourceTypeList.find<MedicalSupplies>());
            for (int i = 0; i < 40 && !button(game, ResourceList.StaticIcons.Trade.name).Enabled; i++)
            {
                game.Click(button(game, (i < supplies ? ResourceTypeList.find<MedicalSupplies>() : ResourceTypeList.MetalInstance).getIcon().name));
            }
            Assert.False(TechManager.getInstance().isAcquired(tech));
            game.Click(button(game, ResourceList.StaticIcons.Trade.name)).Run("frames 2");
            Assert.True(TechManager.getInstance().isAcquired(tech));

            game.Run("seconds 3", "press " + StringList.get("tech_x_acquired", tech.getName()), "frames 2");
            Assert.NotNull(game.Find(StringList.get("techs")));
            foreach (Tech t in TechList.get())
            {
                Assert.Equal(t == tech, game.Controls.Last(c => c.Text == t.getName()).Enabled);
            }
        }

        /// <summary>A colonist ship lands more colonists than the colony started with: the expansion
        /// milestone is reached (survival, a day away, is not), reported, recorded in the profile for the planet and
        /// shown completed in the milestones window; its message plays the milestone shot, paused, then resumes.</summary>
        [Fact]
        public void MilestoneReachedIsReportedRecordedAndShownInTheMilestonesWindow()
        {
            GameRun game = new GameRun().Title().NewGame();
            landingPad(game);
            LandingShipManager.getInstance().trySpawnColonistShip();
            Milestone expansion = MilestoneList.find<MilestoneExpansion>();
            for (int i = 0; i < 60 && !MilestoneManager.getInstance().isCompleted(expansion); i++)
            {
                game.Run("seconds 1");
            }
            Assert.True(Character.getCountOfType<Colonist>() > PlanetList.get()[0].getStartingHumans());
            Assert.Equal(1, Profile.getInstance().getMilestoneCount(0));

            game.Run("press " + StringList.get("menu_base_management"), "frames 2", "press " + StringList.get("milestones"), "frames 2");
            foreach (Milestone milestone in MilestoneList.get())
            {
                GuiRecord label = game.Controls.Last(c => c.Text == milestone.getName());
                Assert.Equal(milestone == expansion ? ResourceList.getInstance().TextureMilestoneGaugeCompleted.name : ResourceList.getInstance().TextureMilestoneGauge.name, label.Image);
            }

            game.Run("key Escape", "frames 2", "press " + StringList.get("milestone_x_reached", expansion.getName()), "seconds 3");
            Assert.True(CameraManager.getInstance().isCinematic());
            Assert.Equal(0, TimeManager.getInstance().getTimeScale());
            Assert.NotNull(game.Find(expansion.getText()));
            game.Run("seconds 12");
            Assert.False(CameraManager.getInstance().isCinematic());
            Assert.True(TimeManager.getInstance().getTimeScale() > 0);
        }

        /// <summary>The stats window (F2) counts the colony's colonists, each specialization and each
        /// resource as the game holds them; the charts window (F3) plots the histories sampled six times a day, and
        /// its checkboxes pick the series shown (shift keeps only the clicked one).</summary>
        [Fact]
        public void StatsWindowCountsTheColonyAndChartsPlotItsHistories()
        {
            GameRun game = new GameRun().Title().NewGame().Run("key F2", "frames 2");
            Assert.Equal(Character.getCountOfType<Colonist>().ToString(), game.Controls.Last(c => c.Tooltip == StringList.get("colonists")).Text);
            foreach (Specialization specialization in SpecializationList.get().Where(s => s != SpecializationList.VisitorInstance && s != SpecializationList.IntruderInstance))
            {
                Assert.Equal(Character.getCountOfSpecialization(specialization).ToString(), game.Controls.Last(c => c.Tooltip == specialization.getNamePlural()).Text);
            }
            ResourceAmounts totals = Resource.getTotalAmounts();
            Assert.True(totals.getTotalAmount() > 0);
            foreach (ResourceType resourceType in ResourceTypeList.get())
            {
                Assert.Equal(totals.getAmount(resourceType).ToString(), game.Controls.Last(c => c.Tooltip == resourceType.getName() + ": " + totals.getAmount(resourceType)).Text);
            }

            // One more sample each refresh period (a sixth of a day).
            List<int> colonists = StatsCollector.getInstance().getData()[nameof(Colonist)].getValues();
            int samples = colonists.Count;
            float period = EnvironmentManager.getInstance().getTime1Day() / StatsCollector.RefreshesPerDay;
            game.Run("key F2", "key KeypadPlus", "key KeypadPlus", $"seconds {period / 4 + 1}");
            Assert.Equal(samples + 1, colonists.Count);
            Assert.Equal(Character.getCountOfType<Colonist>(), colonists.Last());

            game.Run("key F3", "frames 2");
            GuiRecord colonistBox = game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Tooltip == StringList.get("colonist"));
            GuiRecord botBox = game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Tooltip == StringList.get("bot"));
            bool wasTicked = ticked(game, colonistBox);
            game.Click(colonistBox);
            Assert.NotEqual(wasTicked, ticked(game, colonistBox));
            if (ticked(game, botBox))
            {
                game.Click(botBox);
            }
            game.Run("keydown LeftShift");
            game.Click(botBox).Run("keyup LeftShift");
            Assert.True(ticked(game, botBox));
            Assert.Equal(1, game.Controls.Count(c => c.Image == "ButtonHighlight"));
        }

        /// <summary>Over a solar panel, oxygen generator, water extractor and factory, the grids window (F4)
        /// shows the largest grid's power and water use against generation (empty storage before any grid) and the
        /// colony's breathing humans against oxygen generation; disable turns off the non-vital factory (its power
        /// use leaves the balance), enable brings it back.</summary>
        [Fact]
        public void GridsWindowShowsTheGridBalancesAndDisablesNonVitalStructures()
        {
            // Before any grid exists the window shows empty storage.
            GameRun game = new GameRun().Title().NewGame().Run("key F4", "frames 2");
            Assert.NotNull(game.Find(StringList.get("power_storage") + ": 0 / 0"));
            game.Run("key F4");
            Module solar = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            Module oxygen = GameRun.Build<ModuleTypeOxygenGenerator>(solar.getPosition(), 1, solar);
            GameRun.Build<ModuleTypeWaterExtractor>(oxygen.getPosition(), 1, oxygen);
            Module factory = GameRun.Build<ModuleTypeFactory>(oxygen.getPosition(), 1, oxygen);
            game.Run("seconds 3", "key F4", "frames 2");

            Grid grid = Grid.getLargest();
            string balance(GridResource resource) =>
                Util.gridResourceToString(Mathf.RoundToInt(grid.getConsumption(resource))) + " / " + Util.gridResourceToString(Mathf.RoundToInt(grid.getGeneration(resource)));
            string power = balance(GridResource.Power);
            Assert.True(grid.getConsumption(GridResource.Power) > 0 && grid.getGeneration(GridResource.Water) > 0);
            Assert.NotNull(game.Find(power));
            // (water generation drifts with the extractors' state between the indicator's updates)
            Assert.NotNull(game.Find(balance(GridResource.Water).Split('/')[0]));
            Assert.NotNull(game.Find(Character.getHumanCount() + " / " + Module.getOverallOxygenGeneration()));

            game.Run("press " + StringList.get("tooltip_disable_non_vital_structures"), "seconds 3");
            Assert.False(factory.isEnabled());
            Assert.True(oxygen.isEnabled() && solar.isEnabled());
            Assert.NotEqual(power, balance(GridResource.Power));
            Assert.NotNull(game.Find(balance(GridResource.Power)));
            // The grid counts the module again at its next balance (2 s after the module's tick has seen it on).
            game.Run("press " + StringList.get("tooltip_enable_all_Structures"), "seconds 5");
            Assert.True(factory.isEnabled());
            Assert.NotNull(game.Find(power));
        }

        /// <summary>With a factory built, the manufacture limits window (base management menu) steps a
        /// resource's limit down from unlimited; production of it stops once the colony holds the limit, and
        /// resumes when it is raised; stepping below zero makes it unlimited again.</summary>
        [Fact]
        public void ManufactureLimitChangedInItsWindowStopsAndResumesProduction()
        {
            GameRun game = new GameRun().Title().NewGame();
            Module solar = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            Module oxygen = GameRun.Build<ModuleTypeOxygenGenerator>(solar.getPosition(), 1, solar);
            Module factory = GameRun.Build<ModuleTypeFactory>(oxygen.getPosition(), 1, oxygen);
            ConstructionComponent workshop = GameRun.BuildComponent<SparesWorkshop>(factory, factory.getFloorPosition());
            game.Run("seconds 2", "press " + StringList.get("menu_base_management"), "frames 2");
            game.Click(game.Controls.Last(c => c.Kind == GuiControlKind.Button && c.Tooltip.StartsWith(StringList.get("manufacture_limits"))));

            ResourceType spares = ResourceTypeList.find<Spares>();
            RefInt limit = ManufactureLimits.getInstance().getResourceLimit(spares);
            int held = Resource.getTotalAmounts().getAmount(spares);
            float row = game.Controls.Last(c => c.Text == spares.getNamePlural()).Rect.y;
            GuiRecord minus = game.Controls.Last(c => c.Text == "-" && c.Rect.y == row), plus = game.Controls.Last(c => c.Text == "+" && c.Rect.y == row);
            Assert.True(ManufactureLimits.getInstance().isUnderLimit(workshop));
            while (limit.get() > held)
            {
                game.Click(minus);
            }
            Assert.Equal(held.ToString(), game.Controls.Single(c => c.Rect.y == row && c.Kind == GuiControlKind.Label && c.Rect.x > minus.Rect.x).Text);
            Assert.False(ManufactureLimits.getInstance().isUnderLimit(workshop));
            game.Click(plus);
            Assert.True(ManufactureLimits.getInstance().isUnderLimit(workshop));
            // Below zero the limit wraps round to unlimited.
            for (int i = 0; i < 20 && limit.get() > 0; i++)
            {
                game.Click(minus);
            }
            Assert.False(ManufactureLimits.getInstance().isUnderLimit(workshop));
            game.Click(minus);
            Assert.NotNull(game.Find(StringList.get("infinity")));
            Assert.True(ManufactureLimits.getInstance().isUnderLimit(workshop));
        }

        /// <summary>Help (F1) pauses the game and lists the topics that help.xml links from its home item;
        /// a topic shows its text, previous goes back, closing resumes the game; a window's own help button and a
        /// game hint's message (the colony ship's, four minutes in) open their topics.</summary>
        [Fact]
        public void HelpWindowShowsTheTopicsOfHelpXmlAndEachWindowsTopic()
        {
            GameRun game = new GameRun().Title().NewGame().Run("key F1", "frames 2");
            HelpItem home = HelpManager.getInstance().findItem("help");
            Assert.NotNull(game.Find(home.getText()));
            Assert.Equal(0, TimeManager.getInstance().getTimeScale());
            Assert.NotEmpty(home.getLinks());
            foreach (string id in home.getLinks())
            {
                Assert.Equal(GuiControlKind.Button, game.Controls.Last(c => c.Text == HelpManager.getInstance().findItem(id).getTitle()).Kind);
            }

            HelpItem grids = HelpManager.getInstance().findItem("grids_panel");
            game.Run("press " + grids.getTitle(), "frames 2");
            Assert.NotNull(game.Find(grids.getText()));
            game.Run("press " + StringList.get("previous"), "frames 2");
            Assert.NotNull(game.Find(home.getText()));
            game.Click(button(game, ResourceList.StaticIcons.Cancel.name));
            Assert.Null(game.Find(home.getText()));
            Assert.True(TimeManager.getInstance().getTimeScale() > 0);

            game.Run("key F3", "frames 2");
            game.Click(button(game, ResourceList.StaticIcons.Help.name)).Run("frames 1");
            Assert.NotNull(game.Find(HelpManager.getInstance().findItem("charts").getText()));

            // Four minutes in, a hint suggests the colony ship's topic.
            HelpItem colonyShip = HelpManager.getInstance().findItem("colony_ship");
            game.Click(button(game, ResourceList.StaticIcons.Cancel.name)).Run("key KeypadPlus", "key KeypadPlus");
            for (int i = 0; i < 60 && game.Find(colonyShip.getTitle()) == null; i++)
            {
                game.Run("seconds 1");
            }
            game.Run("press " + StringList.get("game_hint") + ": " + colonyShip.getTitle(), "frames 2");
            Assert.NotNull(game.Find(colonyShip.getText()));
        }

        /// <summary>Techs extend the largest size of the module types they upgrade and enable the bots they
        /// unlock; they are kept in the save with the milestones. Milestones need every condition: a monolith built
        /// (megalomania), all techs (technocracy, not reached one short), a whole day (survival, not before).</summary>
        [Fact]
        public void TechsUnlockSizesAndBotsAndMilestonesNeedAllTheirConditions()
        {
            GameRun game = new GameRun().Title().NewGame();
            Milestone technocracy = MilestoneList.find<MilestoneTechnocracy>(), megalomania = MilestoneList.find<MilestoneMegalomania>();
            Specialization driller = SpecializationList.find<Driller>();
            ModuleType[] upgraded = ModuleTypeList.get().Where(t => t.getExtraSizeTech() != null).ToArray();
            Assert.NotEmpty(upgraded);
            Assert.All(upgraded, t => Assert.True(t.getMaxSize() < t.getExtraSize()));
            Assert.False(TechManager.getInstance().isBotSpecializationEnabled(driller));
            Assert.False(megalomania.check() || technocracy.check());

            foreach (Tech tech in TechList.get().Skip(1))
            {
                TechManager.getInstance().acquire(tech);
            }
            Module solar = GameRun.Build<ModuleTypeSolarPanel>(Ship.getFirstOfType<ColonyShip>().getPosition(), 1);
            GameRun.Build<ModuleTypeMonolith>(solar.getPosition(), 2, solar);
            game.Run("seconds 1");
            Assert.True(MilestoneManager.getInstance().isCompleted(megalomania));
            Assert.False(MilestoneManager.getInstance().isCompleted(technocracy));
            TechManager.getInstance().acquire(TechList.get()[0]);
            game.Run("seconds 1");
            Assert.True(MilestoneManager.getInstance().isCompleted(technocracy));
            Assert.All(upgraded, t => Assert.Equal(t.getExtraSize(), t.getMaxSize()));
            Assert.True(TechManager.getInstance().isBotSpecializationEnabled(driller));
            Assert.False(MilestoneList.find<MilestoneSurvival>().check());

            // Kept in the save: quicksave, back to the title, continue.
            game.Run("key F9", "seconds 1");
            GameManager.getInstance().setGameStateTitle();
            game.Title().Run("press " + StringList.get("continue_game"));
            for (int i = 0; i < 60 && game.Hud("colonists") == null; i++)
            {
                game.Run("seconds 1");
            }
            Assert.Equal(TechList.getCount(), TechManager.getInstance().getAcquiredCount());
            Assert.True(MilestoneManager.getInstance().isCompleted(technocracy) && MilestoneManager.getInstance().isCompleted(megalomania));
        }
    }
}
