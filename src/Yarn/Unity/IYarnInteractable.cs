using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// Something the player can talk to: the node its conversation starts at and the camera to use.
    /// </summary>
    public interface IYarnInteractable
    {
        string dialogueNode { get; }
        Cinemachine.CinemachineVirtualCamera activateCamera { get; }
        Transform transform { get; }
        string name { get; }
    }
}
