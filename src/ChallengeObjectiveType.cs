/*
 * Kinds of challenge objectives, from resource and population goals to time limits and keeping a
 * character alive.
 */
namespace Planetbase
{
	public enum ChallengeObjectiveType
	{
		AccumulateResources = 0,
		ReachPopulation = 1,
		ReachBots = 2,
		TimeLimit = 3,
		SurviveTime = 4,
		BuildStructures = 5,
		BuildComponents = 6,
		ReachPrestige = 7,
		ReachWelfare = 8,
		KeepCharacterAlive = 9
	}
}
