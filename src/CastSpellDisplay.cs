using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CastSpellDisplay : MonoBehaviour
{
    public Text text;
    public float showTime = 2.0f;
    private Coroutine hide;

    void Awake()
    {
        text.enabled = false;
    }

    public void Show(MagicSpell spell)
    {
        text.text = SpellCaster.GetSpellName(spell);
        text.enabled = true;
        // A new cast restarts the timer, so the latest spell stays up for the full time.
        if (hide != null)
        {
            StopCoroutine(hide);
        }
        hide = StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(showTime);
        text.enabled = false;
        hide = null;
    }
}
