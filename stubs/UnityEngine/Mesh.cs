// Stand-in for UnityEngine.Mesh and MeshFilter: mesh data kept, not drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear() { vertices = new Vector3[0]; colors = new Color[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;

        public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh { name = name }); } set { m_mesh = value; } }
    }
}
