/*
 * Abstract contract for a platform backend: availability, achievement state keyed by Achievement
 * objects, workshop items and a workshop view, a tick method, and destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Planetbase;

namespace Planetbase
{
	public abstract class ServerInterface
	{
		public abstract bool isAvailable();

		public abstract bool isAchievementCompleted(Achievement achievement);
		public abstract void completeAchievement(Achievement achievement);
		public abstract void resetAllAchievements();

		public abstract bool isWorkshopEnabled();
		public abstract List<string> getWorkshopItems();
		public abstract void openWorkshop();

		public abstract void tick();

		public abstract void destroy();
	}
}
