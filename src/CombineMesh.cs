/*
 * At start, merges every active MeshFilter under this object, its own included, into one new mesh
 * on its own MeshFilter, then deactivates the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CombineMesh : MonoBehaviour {

	public CombineMesh()
	{
	}
	
	void Start()
	{
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		
        for (int i = 0; i < meshFilters.Length; i++)
        {
            // Prefers sharedMesh, so reading it does not create a per-object copy.
            combine[i].mesh = meshFilters[i].sharedMesh == null ? meshFilters[i].mesh : meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			meshFilters[i].gameObject.SetActive(false);
        }

		transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);

        // This object's own filter is in the list, so the loop turned it off too; this turns it
        // back on.
        transform.gameObject.SetActive(true);
	}
}
