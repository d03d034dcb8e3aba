using UnityEngine;

public class Matrix4by4 : MonoBehaviour
{
    public Vector3 scale = new Vector3(1f, 1f, 1f);
    public Vector3 translation;
    public Vector3 eulerAngles;
    private MeshFilter mf;
    private Vector3[] origVerts;
    private Vector3[] newVerts;
    
    void Start () 
    {
        mf = GetComponent <MeshFilter>();
        origVerts = mf.mesh.vertices;
        newVerts = new Vector3[origVerts.Length];
    }

    /// <summary>
    /// Vertices are rebuilt each frame from the originals, so transforms do not accumulate.
    /// </summary>
    void Update() {
        Quaternion r = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        Matrix4x4 m = Matrix4x4.TRS(translation, r, scale); //create a matrix
        //iterate over the vertices
        for (int i = 0; i < origVerts.Length; i++) 
        {
            newVerts[i] = m.MultiplyPoint3x4(origVerts[i]); //move the vertices to be drawn in the world space at the correct position
        }
        mf.mesh.vertices = newVerts; //recalculate the mesh
    }


}
