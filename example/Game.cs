/*
 * Turns typed commands into actions on one scene, which the constructor builds and loads. The
 * constructor resets the engine, fixes the random seed, points the persistent data path at the
 * save folder and starts the Steam client. It then builds the scene from the dialogue.yarn beside
 * the executable and loads it, so player is set before any Run call. Run splits a line into words
 * and dispatches on the first. Button and stick commands reach the player's GameObject through
 * Send as InputValue messages, "wait" advances frames, and the other commands find scene objects
 * by name to move, change or report on them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Yarn.Unity;

namespace Example
{
    /// <summary>
    /// Plays the scene from typed commands: each becomes the Input System message the Player's
    /// components receive, or a frame step, as the host would run them.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Maps button words to the messages they become. "press NAME" taps one, and a bare "NAME
        /// on|off" in Run's default branch holds or releases it. A "press" with a word not in this
        /// table throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
        {
            ["pedal"] = "OnPedal", ["brake"] = "OnBrake", ["jump"] = "OnJump", ["talk"] = "OnTalk",
            ["tag"] = "OnTag", ["tada"] = "OnTada", ["grind"] = "OnGrind", ["manual"] = "OnManual",
        };

        public PlayerController player { get; private set; }

        /// <summary>
        /// Builds and loads the scene; the save folder holds SaveData.txt and SettingsSaveData.txt.
        /// </summary>
        public Game(string saveFolder, bool newGame)
        {
            Engine.Reset();
            // A fixed seed of 1 makes UnityEngine.Random give the same draws on every run, so one
            // command file replays the same way each time.
            UnityEngine.Random.InitState(1);
            Application.persistentDataPath = saveFolder;
            // The flag is set before the scene is built and loaded, so it is already in place when
            // LoadScene wakes the components.
            NewGame.newGame = newGame;
            Steamworks.SteamClient.Start();
            string script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "dialogue.yarn"));
            // Every object must exist before LoadScene wakes them, so building comes first.
            player = SceneBuilder.Build(script);
            Engine.LoadScene();
        }

        /// <summary>
        /// Runs one command line; returns false on quit.
        /// </summary>
        public bool Run(string line)
        {
            // Runs of spaces count as one break, so "move  1   0" still gives three words. A blank
            // line, or one whose first word starts with "#", does nothing and keeps the loop
            // going.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            // With no second word, arg is empty, and a command that parses it throws; Program's
            // loop prints the error and reads on.
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    Engine.Step(int.Parse(arg));
                    break;
                case "move":
                    // Both numbers parse with the invariant culture, so "0.5" works under any
                    // locale. A missing Y makes words[2] throw IndexOutOfRangeException.
                    Send("OnMove", new Vector2(Number(arg), Number(words[2])));
                    break;
                case "press":
                    // The button counts as held across the single Engine.Step() call between the
                    // true and the false messages.
                    Send(buttons[arg], true);
                    Engine.Step();
                    Send(buttons[arg], false);
                    break;
                case "revert":
                    // Messages that carry no value wrap null in their InputValue.
                    Send("OnRevert", null);
                    break;
                case "pause":
                    Send("OnPause", null);
                    break;
                case "help":
                    Send("OnShowHelp", null);
                    break;
                case "spray":
                    // Any word other than "left", or no word at all, turns the spray right.
                    Send(arg == "left" ? "OnChangeSprayLeft" : "OnChangeSprayRight", null);
                    break;
                case "save":
                    Send("OnSaveLocation", null);
                    break;
                case "restore":
                    Send("OnRestoreLocation", null);
                    break;
                case "goto":
                    Goto(arg);
                    break;
                case "set":
                    SetControl(arg, words[2]);
                    break;
                case "overlay":
                    // Only "on" raises the overlay; any other word lowers it.
                    Steamworks.SteamClient.RaiseOverlay(arg == "on");
                    break;
                case "combine":
                    // GameObject.Find returns null for an unknown name, so the next call throws
                    // into Program's error handler.
                    var combiner = GameObject.Find(arg).GetComponent<MeshCombiner>();
                    combiner.Combine();
                    Console.WriteLine($"{arg}: {combiner.GetComponent<MeshFilter>().mesh.vertices.Length} vertices, " +
                                      $"material {combiner.GetComponent<MeshRenderer>().material.name}");
                    break;
                case "uncombine":
                    var combined = GameObject.Find(arg).transform;
                    combined.GetComponent<MeshCombiner>().Revert();
                    // After Revert, lists each child's own activeSelf flag, not whether its
                    // parents are active.
                    for (int i = 0; i < combined.childCount; i++)
                    {
                        Console.WriteLine($"{combined.GetChild(i).name} active: {combined.GetChild(i).gameObject.activeSelf}");
                    }
                    break;
                case "status":
                    Console.Write(Status());
                    break;
                case "quit":
                    return false;
                default:
                    // A bare button word sets the held state: "pedal on" holds the button, while
                    // "pedal off" or "pedal" alone releases it.
                    if (buttons.TryGetValue(words[0], out string message))
                    {
                        Send(message, arg == "on");
                        break;
                    }
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        /// <summary>
        /// DontRequireReceiver lets a message that no component handles pass without an error.
        /// </summary>
        void Send(string message, object value) => player.gameObject.SendMessage(message, new InputValue(value), SendMessageOptions.DontRequireReceiver);

        /// <summary>
        /// Puts the board three metres in front of the named object, facing it, as the editor's move
        /// tool would.
        /// </summary>
        void Goto(string name)
        {
            Transform target = GameObject.Find(name).transform;
            Vector3 facing = target.forward;
            // Dropping y keeps the offset level, so a tilted target still puts the board beside it
            // rather than above or below it.
            facing.y = 0;
            // Example: Tony, at (40,0,0) and turned 180°, has forward (0,0,-1). The board lands at
            // (40,0,-3), and its y then becomes max(0,0)+0.2 = 0.2.
            Vector3 position = target.position + facing.normalized * 3;
            // Taking the max with 0 keeps the board above the ground's top at y 0 for targets
            // below it.
            position.y = Mathf.Max(target.position.y, 0) + 0.2f;
            Rigidbody body = player.board.body;
            body.position = position;
            // Looking along -facing turns the board toward the target; for Tony that is (0,0,1).
            body.rotation = Quaternion.LookRotation(-facing, Vector3.up);
            // Clearing both velocities stops the board carrying its old motion into the new spot.
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
            player.playerCamera.Recenter();
        }

        void SetControl(string name, string value)
        {
            var menu = UnityEngine.Object.FindObjectOfType<SettingsMenu>();
            // GetField finds only public fields by their exact name, such as "fov" or
            // "musicVolume". An unknown name gives null, and GetValue then throws.
            object control = typeof(SettingsMenu).GetField(name).GetValue(menu);
            // A field of any other type is left unchanged, with no message.
            switch (control)
            {
                case Toggle toggle:
                    toggle.isOn = bool.Parse(value);
                    break;
                case Slider slider:
                    // Slider values parse with the invariant culture, dropdowns take an option
                    // index, and toggles take "true" or "false".
                    slider.value = Number(value);
                    break;
                case Dropdown dropdown:
                    dropdown.value = int.Parse(value);
                    break;
            }
        }

        public string Status()
        {
            var board = player.board;
            var hud = player.hud;
            var ui = player.dialogueRunner.GetComponent<DialogueUI>();
            var selector = GameObject.Find("GraffitiSelector").GetComponent<Image>();
            // Each tutorial display shows its child Text, with " (done)" once it is completed. The
            // query runs again for Any and again for Join.
            var tasks = UnityEngine.Object.FindObjectsOfType<TutorialTaskDisplay>()
                .Select(t => t.GetComponentInChildren<Text>().text + (t.isCompleted ? " (done)" : ""));
            return $"state: {player.currentState.GetType().Name}\n" +
                   $"position: {board.position}  speed: {board.velocity.magnitude:F1}\n" +
                   $"combo: {Shown(hud.comboDisplay.text)}\n" +
                   $"spell: {Shown(hud.castSpellDisplay.text)}\n" +
                   $"cards: {Shown(hud.collectableScore)}  posters: {Shown(hud.posterTracker)}\n" +
                   $"spray: {(selector.color.a > 0 && selector.sprite != null ? selector.sprite.name : "-")}\n" +
                   $"race: {Shown(GameObject.Find("RaceTimer").GetComponent<Text>())}  challenge: {Shown(GameObject.Find("ChallengeInfo").GetComponent<Text>())}\n" +
                   $"paused: {MagicTrickGame.singleton.ui.pauseMenu.paused}  spells shown: {hud.spellList.activeSelf}  hud hidden: {hud.GetComponent<CanvasGroup>().alpha == 0}\n" +
                   $"dialogue: {(player.dialogueRunner.isDialogueRunning ? ui.currentLine : "-")}\n" +
                   $"options: {(ui.currentOptions == null ? "-" : string.Join(" | ", ui.currentOptions))}\n" +
                   $"tasks: {(tasks.Any() ? string.Join(", ", tasks) : "-")}\n";
        }

        /// <summary>
        /// A disabled or empty Text reads as "-".
        /// </summary>
        static string Shown(Text text) => text.enabled && text.text != "" ? text.text : "-";

        /// <summary>
        /// With the invariant culture, "." is the decimal point whatever the machine's locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
