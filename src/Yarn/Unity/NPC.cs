/*
 * Drives an NPC that talks through Yarn dialogue and shows a world-space one-liner bubble. Start
 * can register the NPC's Yarn program with the scene's DialogueRunner, normalises the one-liner
 * and the ranges, and colours the popup found under popup/SizeControl/Border. Without a popup
 * child, LateUpdate does nothing. Each frame, LateUpdate chooses between the one-liner and a
 * random praise line, shows the bubble within range and scales it with camera distance. It also
 * toggles the talk prompt and the quest marker. Yarn commands change the text, the ranges, the
 * dialogue node and the quest state.
 */
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

namespace Yarn.Unity
{
    public class NPC : MonoBehaviour, IYarnInteractable
    {
        public string characterName = "";
        public string sound;
        public string talkToNode = "";
        public Color SpeechBubbleColor = Color.black;
        public Color TextColor = Color.white;
        public Color BorderColor = Color.black;
        public Color NameColor = Color.black;
        public ParticleSystem completeParticles;
        [Header("Optional")]
        public YarnProgram scriptToLoad;
        public Cinemachine.CinemachineVirtualCamera cameraToActivate;
        public bool facePlayerWhenTalkedTo = false;    // Not used
        public bool hasQuest = true;
        public bool toFinishQuest = false;          // confusingly, whether the player is *about* to finish the quest at this NPC
        [Header("Group")]
        public NPC[] friends;

        [Header("One Liner Options")]
        public float bubbleRange = 6f;
        public float trickResponseRange = 20f;
        public string oneliner;
        public bool saysicktricks;
        public Canvas canvas;
        public bool isActive = true;
        PlayerController player;
        Transform popup;
        Transform border;
        Text borderText;
        Image prompt;
        GameObject comboRank;                                                                     // Not used
        float playerInteractionRadius;
        Transform nametag;                                                                         // For speech bubble
        Image quest;
        public Transform questPrompt;
        /// <summary>
        /// Praise lines shown near an NPC with saysicktricks once the player's combo reaches 3;
        /// singleResponse holds the one currently chosen.
        /// </summary>
        private string[] responses = new string[] { "sick tricks!", 
                                                    "radical!", 
                                                    "cool moves!", 
                                                    "heck yeah!", 
                                                    "that was awesome Wizkid!" };
        private string singleResponse = "";

        /// <summary>
        /// Returns talkToNode, which changeNode replaces and removeNode clears to an empty string.
        /// </summary>
        public string dialogueNode                                                        // IYarnInteractable info
        {
            get { return talkToNode; }
        }

        public Cinemachine.CinemachineVirtualCamera activateCamera {                      // IYarnInteractable info
            get { return cameraToActivate; }
        }


        void Start()
        {
            if (scriptToLoad != null)                     // load the script to this NPC if it exists
            {
                DialogueRunner dRunner = FindObjectOfType<DialogueRunner>();
                // An InvalidOperationException from Add is ignored, so Start carries on with the
                // popup setup.
                try
                {
                    dRunner.Add(scriptToLoad);
                }
                catch (System.InvalidOperationException)
                {
                    
                }

            }
            oneliner = oneliner.Replace('^', '\n');                                    // change the '^' characters to newlines
            // For example, a bubbleRange of 25 with a trickResponseRange of 20 leaves both at 25.
            if (bubbleRange > trickResponseRange)                                      // speech bubble has to be at most as far as responding to tricks distance
            {
                trickResponseRange = bubbleRange;
            }
            // Cleared whatever the inspector value is; doneQuest sets it.
            toFinishQuest = false;
            singleResponse = responses[Random.Range(0, responses.Length)];
            player = MagicTrickGame.GetPlayer();
            // Requires a PlayerInteraction on the player's board; its radius gates the talk prompt
            // in LateUpdate.
            playerInteractionRadius = (player.board.GetComponent<PlayerInteraction>()).interactionRadius;

            popup = transform.Find("popup");
            // NPCs without a popup child skip all bubble setup, so quest and prompt stay null, and
            // LateUpdate returns early for them.
            if (popup == null) {
                return;
            }
            canvas = popup.GetComponent<Canvas>();

            border = popup.Find("SizeControl").Find("Border");
            borderText = border.Find("Text").GetComponent<Text>();
            prompt = border.Find("Prompt").GetComponent<Image>();
            quest = border.Find("Quest").GetComponent<Image>();
            questPrompt = transform.Find("QuestPrompt");
            // Without a quest, hides both the in-bubble quest icon and the separate QuestPrompt
            // marker if one exists.
            if (!hasQuest) {
                quest.enabled = false;
                if (questPrompt != null) {
                    questPrompt.gameObject.SetActive(false);
                }
            }
            comboRank = GameObject.Find("ComboRank");
            nametag = border.Find("Name");

            var nameBorder = border.Find("NameBorder");
            nameBorder.GetComponent<Image>().color = BorderColor;
            nametag.GetComponentInChildren<Text>().text = characterName;
            nametag.GetComponentInChildren<Text>().color = TextColor;

            // HSV stuff
            float h = 0,s = 0, v = 0;
            // The name tag fill is the bubble colour with saturation raised by 10% and value
            // lowered by 15%; for example, a value of 1.0 becomes 0.85.
            Color.RGBToHSV(SpeechBubbleColor, out h, out s, out v);
            nametag.GetComponent<Image>().color = Color.HSVToRGB(h, s*1.1f, v*.85f);

            nameBorder.GetComponentInChildren<Text>().text = characterName;
            borderText.text = oneliner;
            borderText.color = TextColor;
            border.GetChild(1).GetComponent<Image>().color = SpeechBubbleColor;
            border.GetComponent<Image>().color = BorderColor;
        }

        void LateUpdate()
        {
            if (popup == null) {
                return;
            }
            var saysSpeechBubble = false;
            // Distance is measured from the player's board position.
            float playerDistance = Vector3.Distance(player.board.position, transform.position);
            // Outside trickResponseRange, or while isActive is false, the bubble hides and the
            // quest marker returns if a quest is still open.
            if (playerDistance <= trickResponseRange && isActive)
            {
                // feature for when your combo is high enough and NPC can respond to sick tricks
                if (player.combo.length >= 3 && saysicktricks)
                {
                    saysSpeechBubble = true;
                    borderText.text = singleResponse;
                } else
                {
                    borderText.text = oneliner;
                    // Picks a new praise line on every frame the praise branch is not taken, so a
                    // line stays fixed only while a long combo lasts.
                    singleResponse = responses[Random.Range(0, responses.Length)];
                }

                // saysSpeechBubble is only true together with saysicktricks, so the second clause
                // extends the bubble out to trickResponseRange during a combo of 3 or more.
                if (playerDistance <= bubbleRange || (saysSpeechBubble && saysicktricks))
                {
                    // Guards the GetChild chain below, which turns the first grandchild to face
                    // the player camera.
                    if (transform.childCount == 0) {
                        return;
                    }
                    transform.GetChild(0).GetChild(0).LookAt(player.playerCamera.camera.transform);
                    // Plays the bubble sound only on the frame the canvas goes from hidden to
                    // shown; needs a PostSpeechBubbleEvent on this object or a parent.
                    if (!canvas.enabled)
                    {
                        GetComponentInParent<PostSpeechBubbleEvent>().Play_Speech_Bubble();
                    }
                    // Scale grows linearly with camera distance so the bubble keeps a steady
                    // on-screen size; at 10 units the scale is 0.014.
                    float scaleFactor = .0014f * Vector3.Distance(player.playerCamera.camera.transform.position, transform.position);
                    popup.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor); ;
                    canvas.enabled = true;
                    if (questPrompt != null)
                    {
                        questPrompt.gameObject.SetActive(false);
                    }
                    // The talk prompt shows only within the interaction radius and only while a
                    // Yarn program is still assigned; removeNode clears it.
                    if ((playerDistance <= playerInteractionRadius) && (scriptToLoad != null))
                    {
                        prompt.enabled = true;
                    } else
                    {
                        prompt.enabled = false;
                    }
                }
                else
                {
                    if (canvas != null)             // make it disappear
                    {
                        canvas.enabled = false;
                        if (questPrompt != null && hasQuest)
                        {
                            questPrompt.gameObject.SetActive(true);
                        }
                    }
                }
            }
            else
            {
                if (canvas != null)             // make it disappear
                {
                    canvas.enabled = false;
                    if (questPrompt != null && hasQuest)
                    {
                        questPrompt.gameObject.SetActive(true);
                    }
                }
            }
        }


        [YarnCommand("playSound")]
        public void completeQuestSound()
        {
            // Does nothing when no PostQuestCompleteEvent is on this object or a parent.
            if (GetComponentInParent<PostQuestCompleteEvent>() != null)
            {
                GetComponentInParent<PostQuestCompleteEvent>().Play_Quest_Complete();
            }
        }

        /// <summary>
        /// Needs Start to have found the popup, since borderText is otherwise null.
        /// </summary>
        public void setOneLiner(string oliner) {
            oneliner = oliner;
            oneliner = oneliner.Replace('^', '\n');
            borderText.text = oneliner;
        }

        [YarnCommand("setOneLiner")]
        public void setOneLinerYarn(string[] oliner)
        {
            // Joins the arguments with spaces; ["Nice", "board^dude"] becomes "Nice board" and
            // "dude" on two lines. An empty array throws.
            oneliner = oliner[0];
            for (int i = 1; i < oliner.Length; i++)
            {
                oneliner = oneliner + " " + oliner[i];
            }
            oneliner = oneliner.Replace('^', '\n');
            setOneLiner(oneliner);
        }

        [YarnCommand("setOneLinerRange")]
        public void setOneLinerRange(string range)
        {
            // Parses with the invariant culture, so "7.5" reads the same in any locale, and text
            // that is not a number throws. trickResponseRange becomes at least 20: 7.5 gives 20
            // and 30 gives 30.
            bubbleRange = float.Parse(range, System.Globalization.CultureInfo.InvariantCulture);
            if (bubbleRange < 20f)
            {
                trickResponseRange = 20f;
            } else
            {
                trickResponseRange = bubbleRange;
            }
        }

        [YarnCommand("removeNode")]
        public void removeNode()
        {
            // Clearing scriptToLoad also hides the talk prompt in LateUpdate.
            scriptToLoad = null;
            talkToNode = "";
        }

        [YarnCommand("changeNode")]
        public void changeNode(string newNode)
        {
            talkToNode = newNode;
        }

        [YarnCommand("doneQuest")]
        public void doneQuest()
        {
            // Talking hides hasQuest during the talk; the quest mark still shows an open quest.
            // An NPC without a popup has no quest mark.
            if (quest != null && quest.enabled) {
                completeQuestSound();
            }
            // Clearing hasQuest stops LateUpdate from showing the QuestPrompt marker again when
            // the bubble hides.
            hasQuest = false;
            toFinishQuest = true;
            if (quest != null) {
                quest.enabled = false;
            }
            if (questPrompt != null)
            {
                questPrompt.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Holds the inspector value until Start replaces it with the popup's canvas.
        /// </summary>
        public Canvas getCanvas() {
            return canvas;
        }

    }
}
