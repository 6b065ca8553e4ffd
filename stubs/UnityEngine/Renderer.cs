// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, TrailRenderer and Material: nothing
// is drawn; renderers keep their settings and report world bounds from the sprite, or for a mesh
// from the size the host gives (meshSize), through the transform.
namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        Material m_Material;

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Material material { get { return m_Material ?? (m_Material = new Material()); } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The axis-aligned world box of a local box, through position, rotation and scale.
        internal Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 x = m * new Vector4(size.x, 0f, 0f, 0f), y = m * new Vector4(0f, size.y, 0f, 0f), z = m * new Vector4(0f, 0f, size.z, 0f);
            var world = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(m * new Vector4(center.x, center.y, center.z, 1f), world);
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                Bounds local = m_Sprite.bounds;
                return WorldBounds(local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        // The size of the mesh in local units (the mesh asset is missing, so the host gives it).
        public Vector3 meshSize;

        public override Bounds bounds { get { return WorldBounds(Vector3.zero, meshSize); } }
    }

    public class TrailRenderer : Renderer { }
}
