// Stands in for the store platform's client API (Steamworks.NET style), only the members ServerInterfaceManager.cs
// uses. The store's client is not on this machine: SteamAPI.Init() answers false, no callback result ever arrives,
// and every other call does the plain thing (nothing to do) or reports failure.
namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public override string ToString() => m_AppId.ToString();
    }

    public struct PublishedFileId_t { }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
    }

    /// <summary>A handler for results of type T, called from SteamAPI.RunCallbacks when the client posts one.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate mFunc;

        Callback(DispatchDelegate func) { mFunc = func; }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);
    }

    public static class SteamAPI
    {
        /// <summary>False: no client to connect to.</summary>
        public static bool Init() => false;

        /// <summary>Dispatches the results the client posted: without a client there are none.</summary>
        public static void RunCallbacks() { }

        public static void Shutdown() { }
    }

    public static class SteamUtils
    {
        /// <summary>The invalid id 0: no client tells which app this is.</summary>
        public static AppId_t GetAppID() => new AppId_t(0);
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName) => false;

        public static bool StoreStats() => false;

        public static bool ResetAllStats(bool bAchievementsToo) => false;
    }

    public static class SteamUGC
    {
        public static uint GetNumSubscribedItems() => 0;

        /// <summary>Writes nothing and returns 0 ids written.</summary>
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) => 0;

        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            return false;
        }
    }

    public static class SteamFriends
    {
        /// <summary>No overlay without the client: nothing opens.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL) { }
    }
}
