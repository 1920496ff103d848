using System.Collections.Generic;
using UnityEngine;

public class TrickCombo
{
    public int length => combo.Count;
    private List<Trick> combo = new List<Trick>();
    private int lastSpellIndex = 0;
    private bool canTimeout = false;
    private float timer = 0.0f;
    public bool comboSpells = false;

    public static string GetTrickName(Trick trick)
    {
        switch (trick)
        {
            case Trick.Tada:
                return "Ta-da";
            case Trick.PopShuvit:
                return "Pop Shuvit";
            case Trick.Spin180:
                return "180°";
            case Trick.RailGrind:
                return "Rail Grind";
            default:
                return trick.ToString();
        }
    }

    public int grinds = 0;

    public void Push(Trick trick)
    {
        combo.Add(trick);
        MagicTrickGame.singleton.ui.hud.comboDisplay.Push(GetTrickName(trick));
        foreach (DeliaZone zone in Object.FindObjectsOfType<DeliaZone>())
        {
            zone.SetLastTrick(trick);
        }
        // Each push restarts the 2 s timeout, so a combo lasts as long as the tricks keep coming.
        timer = 0.0f;
        if (trick == Trick.RailGrind)
        {
            grinds += 1;
        }
        else
        {
            grinds = 0;
        }
    }

    public void Clear()
    {
        combo.Clear();
        grinds = 0;
        // Resetting lastSpellIndex keeps the next spell's strength from being measured against a
        // combo that is gone.
        lastSpellIndex = 0;
        MagicTrickGame.singleton.ui.hud.comboDisplay.Clear();
    }

    public void Update()
    {
        // The timer runs only while timing out is enabled and the combo is not empty.
        if (canTimeout && length > 0)
        {
            timer += Time.deltaTime;
            if (timer >= 2.0f)
            {
                Clear();
            }
        }
    }

    public void SetCanTimeout(bool timeout)
    {
        // The timer is restarted only on a real change to true, so enabling it repeatedly does not
        // keep extending the combo.
        if (timeout != canTimeout)
        {
            canTimeout = timeout;
            if (timeout)
            {
                timer = 0.0f;
            }
        }
    }

    /*
    If the last track is a ta-da, we want to handle the spell a bit differently.
    You *almost always* cast spells with a ta-da, so we want to handle it differently.
    A lot of times, when you attempt a ta-da, you don't want to cast the spell, but
    you want to know if you *failed* the ta-da or not.
    */
    public MagicSpell? GetSpell()
    {
        if (length == 0)
        {
            return null;
        }

        if (length >= 2 && comboSpells)
        {
            // Any Tada among the last two tricks disables the pair lookup and falls back to the
            // latest single trick.
            if (combo[length - 2] != Trick.Tada && combo[length - 1] != Trick.Tada)
            {
                return SpellCaster.GetAssociatedSpell(new[] {combo[length - 2], combo[length - 1]});
            }
        }

        {
            Trick latestTrick = combo[length - 1];
            return latestTrick == Trick.Tada ? null : SpellCaster.GetAssociatedSpell(latestTrick);    
        }
    }

    public SpellInfo CastSpell()
    {
        if (GetSpell() is { } spell)
        {
            // Strength is the number of tricks since the last cast; for example, a combo of 5
            // after a cast at length 2 gives strength 3.
            SpellInfo info = new SpellInfo(spell, length - lastSpellIndex);
            lastSpellIndex = length;
            return info;
        }
        return null;
    }

    public void EnableComboSpells(bool b)
    {
        comboSpells = b;
    }
}
