/*
 * Places a screen-space speech bubble and the dialogue options next to a named character when Yarn
 * commands run. SetChar finds the character's Speech anchor and colours the bubble from its NPC
 * component, or from the inspector colours if it has none. It picks a left, centre or right anchor
 * from the third of the screen the bubble falls in, and a top or bottom anchor from the half it
 * falls in. The result is clamped horizontally, and the options panel follows the bubble. Start
 * must find a SkaterController before any character other than Board is set.
 */
using UnityEngine;
using Yarn.Unity.Example;
using UnityEngine.UI;

namespace Yarn.Unity.Example
{
    public class SwitchBubble : MonoBehaviour {
        public Camera cam;
        SkaterController skater;
        public Transform options;

        public Color wizBorder;
        public Color wizBubble;
        void Start()
        {
            skater = FindObjectOfType<SkaterController>();
        }

        [YarnCommand("offscreen")]
        public void Offscreen() {
            // Places the bubble 100000 pixels along x and y, beyond the visible screen.
            transform.position = new Vector3(10.0f * 10000.0f, 10.0f * 10000.0f);  // put it offscreen
        }

        [YarnCommand("setChar")]
        public void SetChar(string charName) {
            // A missing object of this name, or a missing Speech child, causes a
            // NullReferenceException on the next lines.
            GameObject character = GameObject.Find(charName);

            Transform speech = character.transform.Find("Speech");

            transform.position = cam.WorldToScreenPoint(speech.position);

            if (charName != "Board") {
                skater.TalkingLookAt(character.transform.position);
            }

            // Expects child 0 to be the bubble, with an Image border, a fill image as its first
            // child and a Text child; options needs two children holding Option1 and Option2.
            var speechbubble = transform.GetChild(0).GetComponent<RectTransform>();
            var speechborder = transform.GetChild(0).GetComponent<Image>();
            var bubbleFill = transform.GetChild(0).GetChild(0).GetComponent<Image>();
            var texts = new Text[] { transform.GetChild(0).Find("Text").GetComponent<Text>(),
                                 options.GetChild(0).GetChild(0).Find("Option1").GetComponent<Text>(),
                                 options.GetChild(1).GetChild(0).Find("Option2").GetComponent<Text>()};

            if (character.GetComponent<NPC>())
            {
                bubbleFill.color = character.GetComponent<NPC>().SpeechBubbleColor;
                speechborder.color = character.GetComponent<NPC>().BorderColor;
            } else
            {
                bubbleFill.color = wizBubble;
                speechborder.color = wizBorder;
            }

            foreach (Text text in texts)
            {
                text.color = Color.white;
            }

            string orientation;

            // For example, with a camera 1920 pixels wide, x below 640 uses the Right anchor, x
            // below 1280 uses Up, and anything else uses Left.
            if (transform.position.x < cam.pixelWidth / 3f)        // set orientation of text inside speech bubble if the speech bubble gets close to the edge of the screen
            {
                orientation = "Right";
            } else if (transform.position.x < 2f * cam.pixelWidth / 3f)
            {
                orientation = "Up";
            } else
            {
                orientation = "Left";
            }

            float offsetX = speech.Find(orientation).position.x;

            Vector3 offset;
            // In the upper half of the screen the bubble hangs from its top pivot at the Down
            // anchor; in the lower half it sits on its bottom pivot at the Up anchor.
            if (transform.position.y > cam.pixelHeight / 2f)
            {
                speechbubble.pivot = new Vector2(speechbubble.pivot.x, 1f);
                offset = new Vector3(offsetX, speech.Find("Down").position.y, speech.position.z);
            }
            else
            {
                speechbubble.pivot = new Vector2(speechbubble.pivot.x, 0f);
                offset = new Vector3(offsetX, speech.Find("Up").position.y, speech.position.z);
            }

            Vector3 screenposition = cam.WorldToScreenPoint(offset);

            // Keeps x at least 175 pixels from each edge; at width 1000, x 900 becomes 825 and x
            // 100 becomes 175.
            float speechwidth = 175f;
            if (screenposition.x + speechwidth > cam.pixelWidth)
            {
                screenposition.Set(cam.pixelWidth - speechwidth, screenposition.y, screenposition.z);
            } else if (screenposition.x - speechwidth < 0f)
            {
                screenposition.Set(speechwidth, screenposition.y, screenposition.z);
            }       
            transform.position = (screenposition);
            options.position = transform.position;
        }
    }
}
