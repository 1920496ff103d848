using UnityEngine;

/// <summary>
/// An effect that stays active for its uptime, then cools down before it can be activated again.
/// </summary>
public class Cycler
{
    float uptime;
    float cooldown;
    float timer;
    bool active;
    bool coolingDown;

    public bool isActive => active;

    public Cycler(float uptime, float cooldown)
    {
        this.uptime = uptime;
        this.cooldown = cooldown;
    }

    public void Activate()
    {
        if (active || coolingDown)
        {
            return;
        }

        active = true;
        timer = uptime;
    }

    public void Update()
    {
        if (!active && !coolingDown)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer > 0)
        {
            return;
        }

        if (active)
        {
            active = false;
            coolingDown = cooldown > 0;
            timer = cooldown;
        }
        else
        {
            coolingDown = false;
        }
    }

    public void SetUptime(float uptime)
    {
        this.uptime = uptime;
    }

    /// <summary>
    /// Ends the uptime and the cooldown, so the next Activate starts at once.
    /// </summary>
    public void Reset()
    {
        active = false;
        coolingDown = false;
        timer = 0;
    }
}
