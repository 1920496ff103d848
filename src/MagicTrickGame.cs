/*
 * Keeps the scene's instance as a static singleton holding the UI references, and finds the player
 * and its input component lazily, caching both in static fields. Awake must run before singleton
 * or exists is read, and the last instance to wake replaces any earlier one.
 */
using System;
using UnityEngine;

public class MagicTrickGame : MonoBehaviour
{
    [Serializable]
    public class UI
    {
        public PlayerHUD hud;
        public PauseMenu pauseMenu;
    }

    public static MagicTrickGame singleton { get; private set; }
    public static bool exists => singleton != null;

    public UI ui = new UI();

    private static PlayerController player;
    private static UnityEngine.InputSystem.PlayerInput playerInput;

    void Awake()
    {
        singleton = this;
    }

    public static PlayerController GetPlayer()
    {
        // The cache is refreshed once the cached player is gone, e.g. after a new scene is built.
        if (player == null)
        {
            player = FindObjectOfType<PlayerController>();
        }

        return player;
    }

    public static InputControlScheme GetPlayerInputDevice()
    {
        // Looked up only while null, so with no player it stays null and is tried again on the
        // next call.
        if (playerInput == null)
        {
            PlayerController p = GetPlayer();
            playerInput = p != null ? p.GetComponent<UnityEngine.InputSystem.PlayerInput>() : null;
        }

        if (playerInput != null && playerInput.currentControlScheme == "Gamepad")
        {
            return InputControlScheme.Gamepad;
        }

        return InputControlScheme.Keyboard;
    }
}
