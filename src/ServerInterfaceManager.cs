/*
 * Picks a backend for achievements and workshop content once, at construction: the Steam one if
 * Steamworks starts, or else an offline one that keeps achievements in the player profile. The
 * game feeds elapsed time to update, and about every 0.923 seconds tick pumps the backend and
 * checks one achievement, walking the list round-robin. checkAchievement skips achievements
 * outside the current mode's scope and completes only those not yet completed whose own check
 * passes. The Steam backend keeps a cache of completed names, filled by its stats callback and by
 * completions. destroy shuts the backend down.
 */
using UnityEngine;
using System;
using Steamworks;

namespace Planetbase
{
    public class ServerInterfaceManager : Singleton<ServerInterfaceManager>
    {
        private const float TickTime = 0.923f; // seconds

        /// <summary>
        /// Starts at zero, so the first update call ticks at once.
        /// </summary>
        private float mTimeToTick;
        /// <summary>
        /// Index into the achievement list of the next one tick checks; it wraps to zero after the
        /// last.
        /// </summary>
        private int mNextAchievement;
        private ServerInterface mInterface;

        public ServerInterfaceManager()
        {
            // isAvailable on the Steam backend does real work: it starts Steamworks, requests
            // stats and registers callbacks, so it must run before that backend is used.
            ServerInterface @interface = new ServerInterfaceSteam();
            if (@interface.isAvailable())
            {
                mInterface = @interface;
            }
            else
            {
                mInterface = new ServerInterfaceOffline();
            }

            Debug.Log("Achievement interface is: " + mInterface);
        }

        /// <summary>
        /// Resets the countdown to TickTime instead of adding to it, so overshoot is dropped and at
        /// most one tick happens per call, however large timeStep is.
        /// </summary>
        public void update(float timeStep)
        {
            mTimeToTick -= timeStep;

            if (mTimeToTick <= 0f)
            {
                tick();
                mTimeToTick = TickTime;
            }
        }

        /// <summary>
        /// Checks the whole list in one call, while tick checks only one achievement each time.
        /// </summary>
        public void checkAllAchievements()
        {
            for (int i = 0; i < TypeList<Achievement, AchievementList>.getCount(); ++i)
            {
                checkAchievement(TypeList<Achievement, AchievementList>.get()[i]);
            }
        }

        /// <summary>
        /// With 10 achievements and mNextAchievement at 9, this checks index 9 and wraps the index
        /// to 0, so every achievement is checked once about every 9.2 seconds.
        /// </summary>
        private void tick()
        {
            if (mInterface != null)
            {
                // Pumping the backend first lets Steam callbacks, such as the stats that fill the
                // completed cache, land before the check.
                mInterface.tick();
                checkAchievement(TypeList<Achievement, AchievementList>.get()[mNextAchievement]);
                mNextAchievement = (mNextAchievement + 1) % TypeList<Achievement, AchievementList>.getCount();
            }
        }

        private void checkAchievement(Achievement achievement)
        {
            bool isChallengeEnabled = Singleton<ChallengeManager>.getInstance().isChallengeEnabled();

            //don't try to complete the achievement when challenge mode is active
            if (isChallengeEnabled && achievement.getScope() == AchievementScope.AchievementScopeMainGame)
            {
                return;
            }

            //don't try to complete the challenges when challenge mode is not active
            if (!isChallengeEnabled && achievement.getScope() == AchievementScope.AchievementScopeChallenges)
            {
                return;
            }

            // Check any achievement that isn't completed yet
            if (!mInterface.isAchievementCompleted(achievement) && achievement.check())
            {
                mInterface.completeAchievement(achievement);
            }
        }

        public void resetAllAchievements()
        {
            mInterface.resetAllAchievements();
        }

        public bool isAchievementCompleted(Achievement achievement)
        {
            return mInterface.isAchievementCompleted(achievement);
        }

        public bool isWorkshopEnabled()
        {
            return mInterface.isWorkshopEnabled();
        }

        public System.Collections.Generic.List<string> getWorkshopItems()
        {
            return mInterface.getWorkshopItems();
        }

        public void openWorkshop()
        {
            mInterface.openWorkshop();
        }

        public string getInterfaceName()
        {
            return mInterface.GetType().Name;
        }

        public override void destroy()
        {
            base.destroy();

            // After this mInterface is null; tick tests for that and does nothing.
            mInterface.destroy();
            mInterface = null;
        }
    }
    
    /// <summary>
    /// Fallback backend that records completed achievements by class name in the profile and offers
    /// no workshop.
    /// </summary>
    public class ServerInterfaceOffline : ServerInterface
    {
        private System.Collections.Generic.HashSet<Achievement> mCompletedAchievements = new System.Collections.Generic.HashSet<Achievement>();

        public ServerInterfaceOffline()
        {
        }

        public override bool isAvailable()
        {
            return true;
        }

        public override bool isAchievementCompleted(Achievement achievement)
        {
            return Singleton<Profile>.getInstance().isAchievementCompleted(achievement.GetType().Name);
        }

        public override void completeAchievement(Achievement achievement)
        {
            // The profile is saved on each completion, so progress is written at once.
            Singleton<Profile>.getInstance().addAchievement(achievement.GetType().Name);
            Singleton<Profile>.getInstance().save();
            Debug.Log("Completed Achievements: " + achievement);
        }

        public override void resetAllAchievements()
        {
            mCompletedAchievements.Clear();
            Singleton<Profile>.getInstance().clearAchievements();
            Singleton<Profile>.getInstance().save();
        }

        public override bool isWorkshopEnabled()
        {
            return false;
        }

        public override System.Collections.Generic.List<string> getWorkshopItems()
        {
            // Callers get null here, not an empty list, since the workshop is off.
            return null;
        }

        public override void openWorkshop()
        {
        }

        public override void tick()
        {
        }

        public override void destroy()
        {
        }
    }

    public class ServerInterfaceSteam : ServerInterface
    {
        /// <summary>
        /// Class names of achievements known to be done on Steam; empty until the stats callback or
        /// a completion adds to it.
        /// </summary>
        private System.Collections.Generic.HashSet<string> mCompletedAchievements = new System.Collections.Generic.HashSet<string>();
        private AppId_t mAppId;
        
        protected Callback<UserStatsReceived_t> mUserStatsReceived;
        protected Callback<UserAchievementStored_t> mAchievementStored;

        public ServerInterfaceSteam()
        {
        }

        public override bool isAvailable()
        {
            // On failure no callbacks are registered and the manager falls back to the offline
            // backend.
            bool initialized = SteamAPI.Init();
            if (initialized)
            {
                mAppId = SteamUtils.GetAppID();
                Debug.Log("SteamWorks initialized, AppId: " + mAppId);
                // The request is answered later through onUserStatsReceived, which fires only when
                // tick calls RunCallbacks.
                if (!SteamUserStats.RequestCurrentStats())
                {
                    Debug.LogWarning("Failed requesting steam user stats");
                }

                mUserStatsReceived = Callback<UserStatsReceived_t>.Create(onUserStatsReceived);
                mAchievementStored = Callback<UserAchievementStored_t>.Create(onAchievementStored);
            }

            return initialized;
        }

        /// <summary>
        /// The achievement's class name serves as its Steam achievement name.
        /// </summary>
        public override void completeAchievement(Achievement achievement)
        {
            string achievementName = achievement.GetType().Name;

            // The name is cached before the Steam calls, so even if they fail it reads as
            // completed for the rest of the session and is not sent again.
            mCompletedAchievements.Add(achievementName);

            if (!SteamUserStats.SetAchievement(achievementName))
            {
                Debug.LogWarning("Failed to send achievement to steam: " + achievement.GetType().Name);
            }

            if (!SteamUserStats.StoreStats())
            {
                Debug.LogWarning("Faled to store stats");
            }
        }

        public override bool isAchievementCompleted(Achievement achievement)
        {
            string achievementName = achievement.GetType().Name;
            // Answers from the local cache only; before stats arrive every achievement reads as
            // not completed.
            return mCompletedAchievements.Contains(achievementName);
        }

        public override void resetAllAchievements()
        {
            // The true argument also resets achievements, not just stats.
            if (!SteamUserStats.ResetAllStats(true))
            {
                Debug.LogWarning("Faled to reset all stats");
            }

            if (!SteamUserStats.StoreStats())
            {
                Debug.LogWarning("Faled to store stats");
            }

            // Cleared after the reset so the cache matches Steam's now-empty state.
            mCompletedAchievements.Clear();
        }

        /// <summary>
        /// Adds names Steam reports as achieved but never removes any, and ignores results for
        /// other app IDs or with a non-OK status.
        /// </summary>
        private void onUserStatsReceived(UserStatsReceived_t callback)
        {
            Debug.Log("Steam user stats received, game: " + callback.m_nGameID + ", status: " + callback.m_eResult);

            //we run achievements on planetbase
            if (callback.m_nGameID == mAppId.m_AppId && callback.m_eResult == EResult.k_EResultOK)
            {
                //re-fetch our achievements
                for (int i = 0; i < TypeList<Achievement, AchievementList>.getCount(); ++i)
                {
                    Achievement achievement = TypeList<Achievement, AchievementList>.get()[i];
                    string achievementName = achievement.GetType().Name;

                    bool completed = false;
                    SteamUserStats.GetAchievement(achievementName, out completed);

                    if (completed)
                    {
                        mCompletedAchievements.Add(achievementName);
                    }
                }
            }
        }

        private void onAchievementStored(UserAchievementStored_t callback)
        {
            if (callback.m_nGameID == mAppId.m_AppId)
            {
                Debug.Log("Steam achievement stored: " + callback.m_rgchAchievementName);
            }
        }

        public override bool isWorkshopEnabled()
        {
            return true;
        }

        public override System.Collections.Generic.List<string> getWorkshopItems()
        {
            uint steamSubscribedItems = SteamUGC.GetNumSubscribedItems();
            // The buffer has at least 256 slots; with 3 subscriptions it has 256, and
            // GetSubscribedItems returns how many it filled.
            PublishedFileId_t[] publishedFileIds = new PublishedFileId_t[Mathf.Max((int) steamSubscribedItems, 256)];
            uint subscribedItemsLimit = SteamUGC.GetSubscribedItems(publishedFileIds, (uint) publishedFileIds.Length);

            System.Collections.Generic.List<string> workshopItems = new System.Collections.Generic.List<string>();
            // The loop uses the count GetSubscribedItems returned, not the buffer length.
            for (int i = 0; i < subscribedItemsLimit; ++i)
            {
                const int PathListLimit = 4096;
                string path = null;
                UInt64 sizeOnDisk = 0;
                uint timestamp;
                // Items with no install info, such as ones not yet downloaded, are left out; only
                // install folder paths are returned.
                if (SteamUGC.GetItemInstallInfo(publishedFileIds[i], out sizeOnDisk, out path, PathListLimit, out timestamp))
                {
                    workshopItems.Add(path);
                }
            }

            return workshopItems;
        }

        public override void openWorkshop()
        {
            SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/app/YOUR_APP_ID/workshop/");
        }

        public override void tick()
        {
            // All registered Steam callbacks run on this call, on the game's update path.
            SteamAPI.RunCallbacks();
        }

        public override void destroy()
        {
            SteamAPI.Shutdown();
            Debug.Log("Shutting down steam");
        }
    }
}
