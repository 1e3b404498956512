/*
 * Names player input actions: camera movement, toggles, recycling, game speed, build menus and
 * information panels.
 */
namespace Planetbase
{
	public enum ActionType
	{
		CameraMoveForward = 0,
		CameraMoveBack = 1,
		CameraMoveLeft = 2,
		CameraMoveRight = 3,
		CameraRotateLeft = 4,
		CameraRotateRight = 5,
		CameraZoomIn = 6,
		CameraZoomOut = 7,
		ToggleShowTops = 8,
		ToggleMainPanel = 9,
		Recycle = 10,
		GameSpeedFaster = 11,
		GameSpeedSlower = 12,
		MenuBuildExterior = 13,
		MenuBuildInterior = 14,
		PanelHelp = 15,
		PanelStats = 16,
		PanelCharts = 17,
		PanelGrids = 18,
		PanelLandingPermissions = 19,
		PanelSecurityControls = 20,
		PanelManufacturingLimits = 21,
		PanelTechs = 22,
		PanelMilestones = 23,
		/// <summary>
		/// Count equals the number of actions above it, so real actions run from 0 to 23.
		/// </summary>
		Count = 24
	}
}
