// Stand-in for the Unity engine: Mesh (its vertices only), MeshFilter and CombineInstance.
namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexData = new Vector3[0];

        /// <summary>A copy each way, as the engine hands them out.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexData.Clone(); }
            set { vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        /// <summary>Joins the meshes' vertices, each moved by its instance's matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var all = new System.Collections.Generic.List<Vector3>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                foreach (var v in ci.mesh.vertexData) all.Add(ci.transform.MultiplyPoint3x4(v));
            }
            vertexData = all.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;

        public Mesh sharedMesh { get; set; }

        /// <summary>The object's own mesh: on first read a copy of the shared one (or a new one), which then becomes the shared one too.</summary>
        public Mesh mesh
        {
            get
            {
                if (meshValue == null)
                {
                    meshValue = new Mesh { name = sharedMesh != null ? sharedMesh.name + " Instance" : "" };
                    if (sharedMesh != null) meshValue.vertices = sharedMesh.vertices;
                    sharedMesh = meshValue;
                }
                return meshValue;
            }
            set
            {
                meshValue = value;
                sharedMesh = value;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
