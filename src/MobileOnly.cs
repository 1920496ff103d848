/*
 * Destroys this object at Awake unless it is running on a mobile platform or WebGL.
 */
using UnityEngine;

public class MobileOnly : MonoBehaviour {
    void Awake ()
    {
        if (!Application.isMobilePlatform && Application.platform != RuntimePlatform.WebGLPlayer)
        {
            Destroy(gameObject);
        }
    }
}
