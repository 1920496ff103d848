using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides the dialogue border, background and prompt together; the text field is left
/// alone.
/// </summary>
public class DialogueToggle : MonoBehaviour
{
    public GameObject border;
    public GameObject background;
    private Image bo;
    private Image ba;

    public Image prompt;

    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        bo = border.GetComponent<Image>();
        ba = background.GetComponent<Image>();
    }

    public void toggle(bool state)
    {
        // Start must have run before toggle, or bo and ba are still null.
        if (!state)
        {
            bo.enabled = false;
            ba.enabled = false;
            prompt.enabled = false;
        }
        else
        {
            bo.enabled = true;
            ba.enabled = true;
            prompt.enabled = true;
        }
    }
}
