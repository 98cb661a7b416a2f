// Stand-in for the Steam client (the Steamworks.NET API), holding only the members the game calls.
// There is no Steam client here: nothing reaches Steam, no overlay is drawn, nothing is uploaded.
// What it does: the user is not logged on and the game is not owned (unpaid) unless a test sets
// SteamUser.LoggedOn / SteamApps.Subscribed; stats and achievements the game sets are kept in memory
// (SteamUserStats.Stats / Achievements) for a test to read; RequestCurrentStats (when logged on) queues a
// UserStatsReceived_t with the game's AppId and a success result, and RunCallbacks hands queued results
// to the registered Callback<T> of their type. The overlay is off unless a test sets
// SteamUtils.OverlayEnabled; then opening it records the page and reports it opened and closed.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public enum EResult
    {
        k_EResultOK = 1,
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    interface ICallbackTarget
    {
        void Dispatch(object result);
    }

    /// <summary>
    /// A handler for the callback results of type T that RunCallbacks delivers.
    /// </summary>
    public sealed class Callback<T> : ICallbackTarget
    {
        public delegate void DispatchDelegate(T param);

        DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public Callback(DispatchDelegate func)
        {
            this.func = func;
            SteamAPI.registered.Add(this);
        }

        public void Unregister()
        {
            SteamAPI.registered.Remove(this);
        }

        void ICallbackTarget.Dispatch(object result)
        {
            if (result is T)
                func((T)result);
        }
    }

    public static class SteamAPI
    {
        internal static List<ICallbackTarget> registered = new List<ICallbackTarget>();
        internal static Queue<object> pending = new Queue<object>();

        public static bool Init()
        {
            return true;
        }

        /// <summary>
        /// Hands each queued callback result to the registered callbacks of its type.
        /// </summary>
        public static void RunCallbacks()
        {
            while (pending.Count > 0)
            {
                object result = pending.Dequeue();
                foreach (ICallbackTarget target in registered.ToArray())
                    target.Dispatch(result);
            }
        }

        public static void Shutdown()
        {
            pending.Clear();
            registered.Clear();
        }
    }

    public static class SteamUser
    {
        /// <summary>Not logged on unless a test sets it.</summary>
        public static bool LoggedOn = false;

        public static bool BLoggedOn()
        {
            return LoggedOn;
        }
    }

    public static class SteamApps
    {
        /// <summary>Not owned (unpaid) unless a test sets it.</summary>
        public static bool Subscribed = false;

        public static bool BIsSubscribed()
        {
            return Subscribed;
        }
    }

    public static class SteamUtils
    {
        /// <summary>Steam's store id of Doom and Destiny.</summary>
        public static readonly AppId_t AppId = new AppId_t(318130);

        /// <summary>Off unless a test sets it.</summary>
        public static bool OverlayEnabled = false;

        public static AppId_t GetAppID()
        {
            return AppId;
        }

        public static bool IsOverlayEnabled()
        {
            return OverlayEnabled;
        }
    }

    public static class SteamUserStats
    {
        /// <summary>The stats the game has set, by API name.</summary>
        public static Dictionary<string, int> Stats = new Dictionary<string, int>();
        /// <summary>The achievements the game has set, by API name.</summary>
        public static Dictionary<string, bool> Achievements = new Dictionary<string, bool>();

        public static bool RequestCurrentStats()
        {
            if (!SteamUser.LoggedOn)
                return false;
            SteamAPI.pending.Enqueue(new UserStatsReceived_t() { m_nGameID = SteamUtils.AppId.m_AppId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Achievements[pchName] = true;
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            Stats[pchName] = nData;
            return true;
        }

        /// <summary>The values already sit in memory: nothing else to keep.</summary>
        public static bool StoreStats()
        {
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            Stats.Clear();
            if (bAchievementsToo)
                Achievements.Clear();
            return true;
        }
    }

    public static class SteamFriends
    {
        /// <summary>The last dialog or web page the game opened in the overlay.</summary>
        public static string LastOverlay;

        public static void ActivateGameOverlay(string pchDialog)
        {
            openOverlay(pchDialog);
        }

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            openOverlay(pchURL);
        }

        static void openOverlay(string page)
        {
            if (!SteamUtils.OverlayEnabled)
                return;
            LastOverlay = page;
            SteamAPI.pending.Enqueue(new GameOverlayActivated_t() { m_bActive = 1 });
            SteamAPI.pending.Enqueue(new GameOverlayActivated_t() { m_bActive = 0 });
        }
    }
}
