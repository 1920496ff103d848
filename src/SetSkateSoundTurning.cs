using UnityEngine;

/// <summary>
/// On the board: sends how hard the skater turns to the skate sound as an RTPC on this object.
/// </summary>
public class SetSkateSoundTurning : MonoBehaviour
{
    public AK.Wwise.RTPC Turning = new AK.Wwise.RTPC();

    public void setTurnRTPC(float value)
    {
        Turning.SetValue(gameObject, value);
    }

    public void resetTurnRTPC()
    {
        Turning.SetValue(gameObject, 0);
    }
}
