/*
 * Shows speech bubbles above the skater while it is inside this trigger. Start replaces '^' with a
 * newline in every message, finds four bubbles under the Skater object and hides them. Entering
 * fills the texts from the four Bucky fields when the Yarn $riding flag is true, or from message
 * otherwise. Staying shows the bubbles that have text, unless the skater is wiping out or talking,
 * or faces more than 60 degrees away when facingForward is set. Leaving hides them after one
 * second, and while active Update turns them toward the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

public class WizSpace : MonoBehaviour
{
    private InMemoryVariableStorage vars;
    public Transform wizBubble;
    private Text wizText;

    private Transform buckBubble;
    private Text buckText;
    private Transform wizBubbleAlt;
    private Text wizTextAlt;

    private Transform buckBubbleAlt;
    private Text buckTextAlt;

    public string message;
    public bool facingForward;
    GameObject cam;
    bool alligned;
    bool activated;

    PlayerController pc;

    [Header("With Bucky, Wiz spreaks 'first':")]
    [Header("Only fill in text for one section or the other below")]
    public string wizBuckMessage;
    public string buckyMessage;
    [Header("With Bucky, Bucky speaks 'first':")]
    public string buckyMessageAlt;
    public string wizBuckMessageAlt;

    // Start is called before the first frame update
    void Start()
    {

        vars = GameObject.Find("DialogueRunner").GetComponent<InMemoryVariableStorage>();

        GameObject skater = GameObject.Find("Skater");
        pc = FindObjectOfType<PlayerController>();
        // '^' lets inspector strings hold line breaks: "Hi^there" is shown on two lines.
        message = message.Replace('^', '\n');
        wizBuckMessage = wizBuckMessage.Replace('^', '\n');
        buckyMessage = buckyMessage.Replace('^', '\n');
        buckyMessageAlt = buckyMessageAlt.Replace('^', '\n');
        wizBuckMessageAlt = wizBuckMessageAlt.Replace('^', '\n');

        wizBubble = skater.transform.Find("popup");
        // Each bubble's Text is looked up at first child, then first child, then a child named
        // Text under the popup transform.
        wizText =  wizBubble.GetChild(0).GetChild(0).Find("Text").GetComponent<Text>();

        buckBubble = skater.transform.Find("buckyPopup");
        buckText = buckBubble.GetChild(0).GetChild(0).Find("Text").GetComponent<Text>();

        wizBubbleAlt = skater.transform.Find("popupR");
        wizTextAlt = wizBubbleAlt.GetChild(0).GetChild(0).Find("Text").GetComponent<Text>();

        buckBubbleAlt = skater.transform.Find("buckyPopupL");
        buckTextAlt = buckBubbleAlt.GetChild(0).GetChild(0).Find("Text").GetComponent<Text>();

        cam = GameObject.Find("Main Camera");

        wizBubble.GetComponent<Canvas>().enabled = false;
        buckBubble.GetComponent<Canvas>().enabled = false;
        wizBubbleAlt.GetComponent<Canvas>().enabled = false;
        buckBubbleAlt.GetComponent<Canvas>().enabled = false;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Skater")
        {
            if (vars.GetValue("$riding").AsBool)
            {
                wizText.text = wizBuckMessage;
                buckText.text = buckyMessage;
                wizTextAlt.text = wizBuckMessageAlt;
                buckTextAlt.text = buckyMessageAlt;
            }
            else if (message != "")
            {
                wizText.text = message;
            }
            activated = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "Skater")
        {
            StartCoroutine(DisableSpeechSlow());
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name == "Skater" && pc.currentState != pc.wipingOutState && pc.currentState != pc.talkingState)
        {
            // The first child of the skater's parent is the facing reference. With facingForward
            // set, a 70 degree angle falls through and hides the bubbles.
            if (!facingForward || (Vector3.Angle(other.gameObject.transform.parent.GetChild(0).forward, transform.forward) < 60 && facingForward))
            {
                EnableSpeech();
                activated = true;
                return;
            }
        }
        // Reached only when a condition above fails, so the bubbles are hidden on that step and
        // shown again once the conditions hold.
        if (other.gameObject.name == "Skater")
        {
            DisableSpeech();
        }
    }

    void Update()
    {
        if (activated)
        {
            wizBubble.LookAt(cam.transform);
            buckBubble.LookAt(cam.transform);
            wizBubbleAlt.LookAt(cam.transform);
            buckBubbleAlt.LookAt(cam.transform);
        }
    }

    void EnableSpeech()
    {
        // Only fields with text get their canvas enabled, so filling just one pair leaves the
        // other pair hidden.
        if (vars.GetValue("$riding").AsBool)
        {
            if (wizBuckMessage != "")
            {
                wizBubble.GetComponent<Canvas>().enabled = true;
            }
            if (buckyMessage != "")
            {
                buckBubble.GetComponent<Canvas>().enabled = true;
            }
            if (wizBuckMessageAlt != "")
            {
                wizBubbleAlt.GetComponent<Canvas>().enabled = true;
            }
            if (buckyMessageAlt != "")
            {
                buckBubbleAlt.GetComponent<Canvas>().enabled = true;
            }
        }
        else if (message != "")
        {
            wizBubble.GetComponent<Canvas>().enabled = true;
        }
    }

    IEnumerator DisableSpeechSlow()
    {
        // The hide comes one second after exit. Even if the skater re-enters and the bubbles are
        // shown again, that pending hide still runs.
        yield return new WaitForSeconds(1.0f);
        DisableSpeech();
    }

    void DisableSpeech()
    {
        wizBubble.GetComponent<Canvas>().enabled = false;
        buckBubble.GetComponent<Canvas>().enabled = false;
        wizBubbleAlt.GetComponent<Canvas>().enabled = false;
        buckBubbleAlt.GetComponent<Canvas>().enabled = false;
        activated = false;
    }

    private void OnDestroy()
    {
        // vars is set only in Start, so this skips hiding when Start never ran.
        if(vars != null)
        {
            DisableSpeech();
        }
    }
}
