using Steamworks;
using UnityEngine;

/// <summary>
/// Unlocks Steam achievements. Without an initialized Steam client nothing is unlocked.
/// </summary>
public class QuestTracker : MonoBehaviour
{
    public void achievement(string name)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.GetAchievement(name, out bool achieved);
        if (!achieved)
        {
            SteamUserStats.SetAchievement(name);
            SteamUserStats.StoreStats();
            Debug.Log("Achievement unlocked: " + name);
        }
    }
}
