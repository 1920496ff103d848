// Stand-in for Steamworks.NET and its SteamManager (the Steam client is not available here).
// The host plays the Steam client: SteamClient.Start() makes SteamManager.Initialized true, and
// SteamClient.RaiseOverlay(active) opens or closes the overlay, calling the registered callbacks.
using System.Collections.Generic;

public static class SteamManager
{
    public static bool Initialized => Steamworks.SteamClient.running;
}

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool running { get; private set; }

        public static void Start()
        {
            running = true;
        }

        public static void RaiseOverlay(bool active)
        {
            if (running)
            {
                Callback<GameOverlayActivated_t>.Dispatch(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
            }
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        // A callback whose owner component has been destroyed is dropped instead of called.
        internal static void Dispatch(T param)
        {
            registered.RemoveAll(c => c.func.Target is UnityEngine.Object owner && owner == null);
            foreach (var callback in registered.ToArray())
            {
                callback.func(param);
            }
        }
    }

    // Achievements the game has set, kept for as long as the process runs.
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            if (!SteamClient.running)
            {
                return false;
            }
            achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamClient.running && achieved.Contains(pchName);
            return SteamClient.running;
        }

        public static bool StoreStats()
        {
            return SteamClient.running;
        }
    }
}
