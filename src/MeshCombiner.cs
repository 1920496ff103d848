using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshCombiner : MonoBehaviour {

    /// <summary>
    /// Merges the child meshes into this object's mesh and disables the children; Revert undoes
    /// this.
    /// </summary>
    public void Combine () {

        //Save starting rotation and position then set our position and rotation to zero so our combined mesh will position itself correctly
        Quaternion startRotation = transform.rotation;
        Vector3 startPosition = transform.position;
        // Child world matrices are baked in, so zeroing this transform first makes the vertices
        // relative to this object.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        //Combine the meshes of our children
        MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshes.Length];

        Material mat = null;
        int count = 0;

        for ( int i = 0; i < meshes.Length; i++ ) {

            // GetComponentsInChildren also returns this object's own filter, which must not be
            // merged.
            if (meshes[i].transform == transform) {
                continue;
            }

            combine[count].subMeshIndex = 0;
            combine[count].mesh = meshes[i].sharedMesh;
            combine[count].transform = meshes[i].transform.localToWorldMatrix;
            count++;

            //Disable old children object
            meshes[i].gameObject.SetActive(false);

            //Save the material so we can apply it to our parent mesh renderer
            mat = meshes[i].gameObject.GetComponent<MeshRenderer>().material;

        }

        // Only the children's entries are merged.
        System.Array.Resize(ref combine, count);

        //Update Mesh Filter
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        // Every entry uses submesh 0, and only the last child's material is applied to the result.
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        
        //Enable our parent object
        transform.gameObject.SetActive(true);


        //Apply stored material
        GetComponent<MeshRenderer>().material = mat;


        MeshCollider collider = GetComponent<MeshCollider>();
        // If a mesh collider is present, it uses the combined mesh as well.
        if (collider != null) collider.sharedMesh = transform.GetComponent<MeshFilter>().mesh;


        //Restore starting position and rotation
        transform.rotation = startRotation;
        transform.position = startPosition;

    }

    /// <summary>
    /// Includes inactive children, since Combine disabled them.
    /// </summary>
    public void Revert () {

        //Updated the find function to include disabled objects
        MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>(true);
        //Null the material to make the children meshes visable
        GetComponent<MeshRenderer>().material = null;

        //Loop through, clear our parents combined mesh and enable the children
        for ( int i = 0; i < meshes.Length; i++ ) {
            
            //Clear our parents combined mesh
            if (meshes[i].transform == transform) {
                meshes[i].mesh = null;
            }

            //Enable our objects
            meshes[i].gameObject.SetActive(true);

        }
        
    }

}
