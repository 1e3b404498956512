/*
 * Holds the game's UI icon textures as serializable fields. Through process, it replaces most of
 * them with the result of Util.applyColor, some with an explicit tint color. process reads and
 * writes the same fields, so the order of its assignments matters and each call works on whatever
 * the fields hold at that moment. Two fields, Intruder and Unoperated, are not processed from
 * their own textures but are derived from Visitor and Male.
 */
using System;
using UnityEngine;

namespace Planetbase
{
	[Serializable]
	public class IconContainer
	{
		#region Public Members

		public IconContainer()
		{
		}
		
		/// <summary>
		/// Reassigns each processed field in place, so a second call would pass already-processed
		/// textures back through Util.applyColor. MessageAlert, MessageSolarFlare, MessageBlizzard,
		/// MessageSandstorm, Meteor and Lightning are never touched here and keep the textures they
		/// were given.
		/// </summary>
		public void process()
		{
			this.Back = Util.applyColor(this.Back);
			this.Cancel = Util.applyColor(this.Cancel);
			this.Bot = Util.applyColor(this.Bot);
			// Intruder is built from Visitor, not from itself, and must stay above the
			// reassignment of Visitor further down so it starts from the Visitor texture as it was
			// before processing; moving it below would tint an already-processed texture.
			this.Intruder = Util.applyColor(this.Visitor, Sign.SeverityColors[(int)Sign.Severity.Low]);
			// Same ordering rule as Intruder: Unoperated comes from Male with the high-severity
			// color and has to run before Male is reassigned.
			this.Unoperated = Util.applyColor(this.Male, Sign.SeverityColors[(int)Sign.Severity.High]);
			// Death keeps its own texture but takes the low-severity color, the same tint Intruder
			// receives, instead of the single-argument default.
			this.Death = Util.applyColor(this.Death, Sign.SeverityColors[(int)Sign.Severity.Low]);
			this.Male = Util.applyColor(this.Male);
			this.Female = Util.applyColor(this.Female);
			this.Visitor = Util.applyColor(this.Visitor);
			this.Camera = Util.applyColor(this.Camera);
			this.Build = Util.applyColor(this.Build);
			this.BuildExterior = Util.applyColor(this.BuildExterior);
			this.BuildInterior = Util.applyColor(this.BuildInterior);
			this.BaseManagement = Util.applyColor(this.BaseManagement);
			this.Speed = Util.applyColor(this.Speed);
			this.Debug = Util.applyColor(this.Debug);
			this.Quicksave = Util.applyColor(this.Quicksave);
			this.Menu = Util.applyColor(this.Menu);
			this.Help = Util.applyColor(this.Help);
			this.RenderTopsOff = Util.applyColor(this.RenderTopsOff);
			this.RenderTopsOn = Util.applyColor(this.RenderTopsOn);
			this.Wind = Util.applyColor(this.Wind);
			this.CloudCover = Util.applyColor(this.CloudCover);
			this.Day = Util.applyColor(this.Day);
			this.Night = Util.applyColor(this.Night);
			this.Stats = Util.applyColor(this.Stats);
			this.Charts = Util.applyColor(this.Charts);
			this.Tech = Util.applyColor(this.Tech);
			this.Security = Util.applyColor(this.Security);
			this.Slower = Util.applyColor(this.Slower);
			this.Faster = Util.applyColor(this.Faster);
			this.LandingPermissions = Util.applyColor(this.LandingPermissions);
			this.PowerGrid = Util.applyColor(this.PowerGrid);
			this.WaterGrid = Util.applyColor(this.WaterGrid);
			this.Recycle = Util.applyColor(this.Recycle);
			this.Edit = Util.applyColor(this.Edit);
			this.Lock = Util.applyColor(this.Lock);
			this.Unlock = Util.applyColor(this.Unlock);
			this.PriorityUp = Util.applyColor(this.PriorityUp);
			this.PriorityDown = Util.applyColor(this.PriorityDown);
			this.Connection = Util.applyColor(this.Connection);
			this.Enable = Util.applyColor(this.Enable);
			this.Disable = Util.applyColor(this.Disable);
			this.DeadEnd = Util.applyColor(this.DeadEnd);
			this.Trade = Util.applyColor(this.Trade);
			this.Grids = Util.applyColor(this.Grids);
			this.PowerStorage = Util.applyColor(this.PowerStorage);
			this.Milestone = Util.applyColor(this.Milestone);
			this.Prestige = Util.applyColor(this.Prestige);
			this.Welfare = Util.applyColor(this.Welfare);
			this.Reload = Util.applyColor(this.Reload);
			this.Durable = Util.applyColor(this.Durable);
			this.Surveyed = Util.applyColor(this.Surveyed);
			this.Workshop = Util.applyColor(this.Workshop);
			this.Credits = Util.applyColor(this.Credits);
			this.Achievements = Util.applyColor(this.Achievements);
			this.SwitchPlanet = Util.applyColor(this.SwitchPlanet);
			this.Oxygen = Util.applyColor(this.Oxygen);
			this.Water = Util.applyColor(this.Water);
			this.Health = Util.applyColor(this.Health);
			this.Condition = Util.applyColor(this.Condition);
			this.Sleep = Util.applyColor(this.Sleep);
			this.Morale = Util.applyColor(this.Morale);
			this.Food = Util.applyColor(this.Food);

			// Production, consumption and usage icons pass an explicit GuiStyles color, while the
			// matching generation icons use the single-argument overload; for example
			// PowerConsumption gets UiColorLow but PowerGeneration does not.
			this.FastProduction = Util.applyColor(this.FastProduction, GuiStyles.UiColorLow);
			this.SlowProduction = Util.applyColor(this.SlowProduction, GuiStyles.UiColorLow);

			this.WaterConsumption = Util.applyColor(this.WaterConsumption, GuiStyles.UiColorLow);
			this.WaterGeneration = Util.applyColor(this.WaterGeneration);

			this.PowerConsumption = Util.applyColor(this.PowerConsumption, GuiStyles.UiColorLow);
			this.PowerGeneration = Util.applyColor(this.PowerGeneration);

			this.OxygenConsumption = Util.applyColor(this.OxygenConsumption, GuiStyles.UiColorLow);
			this.OxygenGeneration = Util.applyColor(this.OxygenGeneration);

			// The three usage levels take the Low, VeryLow and ExtremelyLow colors in turn, so
			// SomeUsed, ManyUsed and AllUsed are distinguished by tint.
			this.SomeUsed = Util.applyColor(this.SomeUsed, GuiStyles.UiColorLow);
			this.ManyUsed = Util.applyColor(this.ManyUsed, GuiStyles.UiColorVeryLow);
			this.AllUsed = Util.applyColor(this.AllUsed, GuiStyles.UiColorExtremelyLow);
		}

		#endregion

		#region Public Fields
			
		/// <summary>
		/// Field order here is independent of the order in process. A new texture needs a field
		/// and, if it should be tinted, its own line in process; otherwise it stays as assigned,
		/// like Meteor and Lightning.
		/// </summary>
		public Texture2D MessageAlert;
		public Texture2D MessageSolarFlare;
		public Texture2D MessageBlizzard;
		public Texture2D MessageSandstorm;
		public Texture2D SlowProduction;
		public Texture2D FastProduction;
		public Texture2D Quicksave;
		public Texture2D Menu;
		public Texture2D Wind;
		public Texture2D CloudCover;
		public Texture2D Camera;
		public Texture2D PowerGeneration;
		public Texture2D PowerConsumption;
		public Texture2D WaterGeneration;
		public Texture2D WaterConsumption;
		public Texture2D OxygenGeneration;
		public Texture2D OxygenConsumption;
		public Texture2D RenderTopsOn;
		public Texture2D RenderTopsOff;
		public Texture2D Stats;
		public Texture2D Build;
		public Texture2D BuildExterior;
		public Texture2D BuildInterior;
		public Texture2D Cancel;
		public Texture2D Back;
		public Texture2D Connection;
		public Texture2D Recycle;
		public Texture2D Edit;
		public Texture2D Grids;
		public Texture2D WaterGrid;
		public Texture2D Prestige;
		public Texture2D Welfare;
		public Texture2D PowerStorage;
		public Texture2D Speed;
		public Texture2D Faster;
		public Texture2D Slower;
		public Texture2D Disable;
		public Texture2D Enable;
		public Texture2D Lock;
		public Texture2D Unlock;
		public Texture2D PriorityUp;
		public Texture2D PriorityDown;
		public Texture2D PowerGrid;
		public Texture2D Debug;
		public Texture2D Help;
		public Texture2D DeadEnd;
		public Texture2D BaseManagement;
		public Texture2D Security;
		public Texture2D LandingPermissions;
		public Texture2D Milestone;
		public Texture2D Tech;
		public Texture2D Trade;
		public Texture2D Meteor;
		public Texture2D Charts;
		public Texture2D Day;
		public Texture2D Night;
		public Texture2D SomeUsed;
		public Texture2D ManyUsed;
		public Texture2D AllUsed;
		public Texture2D Bot;
		public Texture2D Male;
		public Texture2D Female;
		public Texture2D Visitor;
		public Texture2D Death;
		public Texture2D Reload;
		public Texture2D Durable;
		public Texture2D Surveyed;
		public Texture2D Lightning;
		
		/// <summary>
		/// Hidden from the Inspector because process overwrites it from Visitor, so any value
		/// assigned there would be replaced.
		/// </summary>
		[HideInInspector]
		public Texture2D Intruder;
		
		/// <summary>
		/// Hidden for the same reason as Intruder: process always overwrites it from Male.
		/// </summary>
		[HideInInspector]
		public Texture2D Unoperated;
		public Texture2D Credits;
		public Texture2D Achievements;
		public Texture2D Workshop;
		public Texture2D SwitchPlanet;
		public Texture2D Oxygen;
		public Texture2D Water;
		public Texture2D Health;
		public Texture2D Condition;
		public Texture2D Sleep;
		public Texture2D Morale;
		public Texture2D Food;

		#endregion
	}
}
