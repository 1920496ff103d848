using UnityEngine;
using Yarn.Unity;

/// <summary>
/// Shows the first child only while the parent QuestStep is active, checked every frame.
/// </summary>
public class highlightBehavior : MonoBehaviour
{
    private QuestStep questStep;
    private GameObject highlight;
    // Start is called before the first frame update
    void Start()
    {
        questStep = GetComponentInParent<QuestStep>();
        // Needs at least one child and a QuestStep on this object or a parent.
        highlight = transform.GetChild(0).gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (questStep.active)
        {
            highlight.SetActive(true);
        } else
        {
            highlight.SetActive(false);
        }
    }
}
