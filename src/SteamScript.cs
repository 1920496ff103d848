/*
 * Pauses the game while the Steam overlay is open and resumes it when the overlay closes.
 */
using Steamworks;
using UnityEngine;

public class SteamScript : MonoBehaviour
{
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    public PauseMenu pauseMenu;

    void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            // Registered only after Steam has initialised.
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam Overlay has been activated");
            // Checking paused first makes each event set a state instead of flipping it.
            if (!pauseMenu.paused)
            {
                pauseMenu.TogglePaused();
            }
        }
        else
        {
            Debug.Log("Steam Overlay has been closed");
            if (pauseMenu.paused)
            {
                pauseMenu.TogglePaused();
            }
        }
    }
}
