/*
 * Each request from the runner keeps its callback until the player answers. getWaitingContinue and
 * getWaiting report whether a line or an option choice is still pending, and MarkLineComplete or
 * SetOption hands the answer back. The current line and options are kept in properties and are
 * also logged to the console. DialogueComplete drops any pending callback and blanks the line and
 * option texts, so a later MarkLineComplete or SetOption does nothing until the next request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Yarn.Unity
{
    /// <summary>
    /// Shows the runner's lines and options in the dialogue box. A line waits for MarkLineComplete and
    /// options wait for SetOption; the box is shown at the dialogue's start and hidden at its end.
    /// </summary>
    public class DialogueUI : DialogueUIBehaviour
    {
        public DialogueToggle dialogueToggle;
        public Text lineText;
        public Text[] optionTexts = new Text[0];

        public string currentLine { get; private set; }
        public string[] currentOptions { get; private set; }

        Action onLineComplete;
        Action<int> onOptionSelected;

        public override void DialogueStarted()
        {
            if (dialogueToggle != null)
            {
                dialogueToggle.toggle(true);
            }
        }

        public override void RunLine(string text, Action onLineComplete)
        {
            currentLine = text;
            this.onLineComplete = onLineComplete;
            if (lineText != null)
            {
                lineText.text = text;
            }
            Debug.Log(text);
        }

        public bool getWaitingContinue()
        {
            return onLineComplete != null;
        }

        public void MarkLineComplete()
        {
            // The field is cleared before the call, so a next line delivered from inside complete
            // keeps its new callback. A repeated call with nothing pending does nothing.
            Action complete = onLineComplete;
            onLineComplete = null;
            complete?.Invoke();
        }

        public override void RunOptions(string[] options, Action<int> onOptionSelected)
        {
            currentOptions = options;
            this.onOptionSelected = onOptionSelected;
            ShowOptions(options);
            // For options "Yes" and "No", the log reads "[0] Yes  [1] No".
            string shown = "";
            for (int i = 0; i < options.Length; i++)
            {
                shown += (i > 0 ? "  " : "") + "[" + i + "] " + options[i];
            }
            Debug.Log(shown);
        }

        public bool getWaiting()
        {
            return onOptionSelected != null;
        }

        /// <summary>
        /// An index with no option behind it is ignored, and the options keep waiting.
        /// </summary>
        public void SetOption(int index)
        {
            if (onOptionSelected == null || index < 0 || index >= currentOptions.Length)
            {
                return;
            }
            // The callback is taken out before select runs, for the same reason as in
            // MarkLineComplete; hiding the options first leaves any new options that select shows
            // on screen.
            Action<int> select = onOptionSelected;
            onOptionSelected = null;
            currentOptions = null;
            ShowOptions(new string[0]);
            select(index);
        }

        public override void DialogueComplete()
        {
            currentLine = null;
            currentOptions = null;
            onLineComplete = null;
            onOptionSelected = null;
            if (lineText != null)
            {
                lineText.text = "";
            }
            ShowOptions(new string[0]);
            if (dialogueToggle != null)
            {
                dialogueToggle.toggle(false);
            }
        }

        void ShowOptions(string[] options)
        {
            for (int i = 0; i < optionTexts.Length; i++)
            {
                // Text slots past the number of options are blanked and disabled. Options beyond
                // the number of slots are not shown but can still be chosen by index in SetOption.
                optionTexts[i].text = i < options.Length ? options[i] : "";
                optionTexts[i].enabled = i < options.Length;
            }
        }
    }
}
