/*
 * Shows an introductory one-line bubble on a child canvas. Start looks up popup/SizeControl/Border
 * and applies the text and the inspector colours. Yarn commands can then hide the canvas or
 * replace the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

namespace Yarn.Unity
{
    public class Intro : MonoBehaviour
    {
        public Color SpeechBubbleColor = Color.white;
        public Color TextColor = Color.black;
        public Color BorderColor = Color.black;

        public string sound;
        public string oneliner;
        Canvas canvas;
        PlayerController player;
        Transform popup;
        Transform border;
        Text borderText;
        public bool isActive = true;

        void Start()
        {
            canvas = GetComponentInChildren<Canvas>();
            player = MagicTrickGame.GetPlayer();

            popup = transform.Find("popup");

            border = popup.Find("SizeControl").Find("Border");
            borderText = border.Find("Text").GetComponent<Text>();
            borderText.text = oneliner;
            borderText.color = TextColor;
            border.GetChild(1).GetComponent<Image>().color = SpeechBubbleColor;
            border.GetComponent<Image>().color = BorderColor;
        }


        [YarnCommand("disableIntro")]
        public void disableIntro()
        {
            canvas.enabled = false;
        }

        /// <summary>
        /// Needs Start to have run first, because borderText is only set there.
        /// </summary>
        public void setOneLiner(string oliner) {
            oneliner = oliner;
            borderText.text = oneliner;
        }


        /// <summary>
        /// Joins the command arguments with single spaces, then turns each '^' into a newline;
        /// ["Hi", "there^friend"] gives "Hi there" and "friend" on two lines. An empty array
        /// throws.
        /// </summary>
        [YarnCommand("setOneLiner")]
        public void setOneLinerYarn(string[] oliner)
        {
            oneliner = oliner[0];
            for (int i = 1; i < oliner.Length; i++)
            {
                oneliner = oneliner + " " + oliner[i];
            }
            oneliner = oneliner.Replace('^', '\n');
            setOneLiner(oneliner);
        }
    }
}
