/*
 * Pausing zeroes Time.timeScale, freezing scaled time game-wide, and shows the menu.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public GameObject menu;
    public bool paused { get; private set; }

    public void TogglePaused()
    {
        paused = !paused;
        Time.timeScale = paused ? 0.0f : 1.0f;
        menu.SetActive(paused);
    }
}
