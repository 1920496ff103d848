/*
 * Spawns a spray prefab at a point, facing along the given surface normal.
 */
using UnityEngine;

public class GraffitiWall : MonoBehaviour {
    
    public const int LAYER = 10;
    
	public void PlaceTag(Vector3 position, Vector3 normal, GameObject spray) {
        Instantiate(spray, position, Quaternion.LookRotation(normal, Vector3.up));
    }
    
}
