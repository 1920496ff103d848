using UnityEngine;

public class setskatesoundvolume : MonoBehaviour
{
    public AK.Wwise.RTPC Speed;

    // Update is called once per frame
    void Update()
    {
        // Sends board speed each frame as a global Wwise parameter; needs a BoardController on
        // this object.
        Speed.SetGlobalValue(this.GetComponent<BoardController>().velocity.magnitude);
    }
}
