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
    private Image borderImage;
    private Image backgroundImage;

    public Image prompt;

    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        borderImage = border.GetComponent<Image>();
        backgroundImage = background.GetComponent<Image>();
    }

    public void toggle(bool state)
    {
        // Start must have run before toggle, or borderImage and backgroundImage are still null.
        if (!state)
        {
            borderImage.enabled = false;
            backgroundImage.enabled = false;
            prompt.enabled = false;
        }
        else
        {
            borderImage.enabled = true;
            backgroundImage.enabled = true;
            prompt.enabled = true;
        }
    }
}
