using UnityEngine;

public static class MagicMath
{
    /// <summary>
    /// Eases toward target independent of frame rate: rate is the share of the gap closed per
    /// second, e.g. 0.99 leaves 1% of the gap after one second.
    /// </summary>
    public static float Approach(float current, float target, float rate, float dt)
    {
        return current + (target - current) * (1 - Mathf.Pow(1 - rate, dt));
    }

    /// <summary>
    /// Eases only while the target grows past current in size (either side of zero); a smaller
    /// target is followed at once.
    /// </summary>
    public static float ApproachIfGreater(float current, float target, float rate, float dt)
    {
        if (Mathf.Abs(target) > Mathf.Abs(current))
        {
            return Approach(current, target, rate, dt);
        }

        return target;
    }
}
