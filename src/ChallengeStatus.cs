/*
 * Outcome of a challenge: still in progress, done, or failed.
 */
namespace Planetbase
{
	public enum ChallengeStatus
	{
		InProgress = 0,
		Done = 1,
		Failed = 2
	}
}
