// Stand-in for UnityEngine.Renderer and its kinds (Mesh, SkinnedMesh, Cloth, Line): materials kept, nothing drawn.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats;
        StrongBox<Renderer> owner;   // not remapped by Instantiate, so a copy knows it has not made its own materials yet

        public bool enabled { get; set; } = true;

        // Each renderer holds its own materials (Unity copies shared ones on first access); a placeholder has
        // two blank ones, so that the material slots the code uses exist.
        public Material[] materials
        {
            get
            {
                if (mats == null) { mats = new Material[] { new Material { name = name }, new Material { name = name } }; owner = new StrongBox<Renderer>(this); }
                else if (owner?.Value != this) { mats = (Material[])mats.Clone(); for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]); owner = new StrongBox<Renderer>(this); }
                return mats;
            }
            set { mats = value; owner = new StrongBox<Renderer>(this); }
        }

        public Material material
        {
            get { return materials.Length > 0 ? mats[0] : null; }
            set { if (materials.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ClothRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        Color startColor = Color.white, endColor = Color.white;
        float startWidth = 1f, endWidth = 1f;

        public void SetVertexCount(int count)
        {
            Vector3[] p = new Vector3[System.Math.Max(count, 0)];
            System.Array.Copy(positions, p, System.Math.Min(positions.Length, p.Length));
            positions = p;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
}
