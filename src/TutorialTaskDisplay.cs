/*
 * Shows one tutorial task in the UI: its control sprite, a spaced-out label built from the task's
 * enum name, and a brief yellow flash when Complete matches its task.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTaskDisplay : MonoBehaviour
{
    private TutorialTask task;
    public Image controlsImage;
    public bool isCompleted { get; private set; }

    private CanvasGroup group;
    private Image image;
    private Text text;

    public void SetTask(TutorialTask task, Sprite sprite)
    {
        this.task = task;
        controlsImage.sprite = sprite;
    }

    void Awake()
    {
        group = GetComponent<CanvasGroup>();
        image = GetComponent<Image>();
    }

    void Start()
    {
        image.color = new Color(0.57f, 0.596f, 0.93f);
        text = GetComponentInChildren<Text>();
        // SetTask must run before Start, since the label is built only once here. Example:
        // "RadicalRamp" becomes "Radical Ramp"; digits count as uppercase and also get a space
        // before them.
        string name = task.ToString();
        string outName = name[0] + "";
        for (int i = 1; i < name.Length; i++)
        {
            if (char.ToUpper(name[i]) == name[i])
            {
                outName += " ";
            }

            outName += name[i];
        }

        text.text = outName;
    }

    public bool Complete(TutorialTask task)
    {
        if (this.task != task)
        {
            return false;
        }

        isCompleted = true;
        // Stopping earlier coroutines restarts the flash if it is still running.
        StopAllCoroutines();
        StartCoroutine(FlashComplete());
        return true;
    }

    private IEnumerator FlashComplete()
    {
        image.color = Color.yellow;
        group.alpha = 1.0f;

        yield return new WaitForSeconds(0.25f);

        image.color = new Color(0.32f, 0.23f, 0.45f, 1.0f);
        group.alpha = 0.75f;
    }
}
