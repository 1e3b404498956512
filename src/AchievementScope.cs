/*
 * Lists the scopes an achievement can belong to: global, main game, or challenges.
 */
namespace Planetbase
{
	public enum AchievementScope
	{
		AchievementScopeGlobal = 0,
		AchievementScopeMainGame = 1,
		AchievementScopeChallenges = 2
	}
}
