using UnityEngine;
using Yarn.Unity;

/// <summary>
/// The ending ride: once started, the player's board is put on the circle, and the riding states
/// push it and let the circle steer it.
/// </summary>
public class EndScene : MonoBehaviour
{
    public EndSceneCircle circle;

    [YarnCommand("startEndScene")]
    public void StartEndScene()
    {
        PlayerController player = FindObjectOfType<PlayerController>();
        player.endScene = this;
        circle.PlaceOnCircle(player.board);
    }
}
