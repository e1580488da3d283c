// Stand-in for the Unity engine (plain .NET, nothing is drawn): renderers, sprites, materials, text, particles,
// 2D colliders and the camera hold values only.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
        internal Material() { name = "Default"; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Bounds bounds { get; internal set; }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        [NonSerialized] private bool m_OwnsMaterial;
        internal Vector3 m_Size;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible { get { return enabled && IsAlive(m_OwnerObject) && m_OwnerObject.activeInHierarchy; } }

        // Asking for material gives this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    m_Material = IsAlive(m_Material) ? new Material(m_Material) : new Material();
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = true; }
        }
        public Material sharedMaterial
        {
            get { return IsAlive(m_Material) ? m_Material : (m_Material = new Material()); }
            set { m_Material = value; m_OwnsMaterial = false; }
        }

        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, m_Size); } }

        // Local bounds scaled by the lossy scale and moved to the transform's position (rotation ignored).
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 s = transform.lossyScale, size = Vector3.Scale(local.size, s);
                size = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z));
                return new Bounds(transform.position + Vector3.Scale(local.center, s), size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds { get { return IsAlive(sprite) ? sprite.bounds : base.LocalBounds; } }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        internal override void OnAdded()
        {
            if ((object)m_OwnerObject.GetComponent<Renderer>() == null)
                m_OwnerObject.AddComponent<MeshRenderer>();
        }
    }

    public class ParticleSystem : Component
    {
        public float startRotation { get; set; }
        public bool loop { get; set; } = true;
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider2D : Behaviour
    {
        internal virtual Vector2 LocalSize
        {
            get { Renderer r = GetComponent<Renderer>(); return IsAlive(r) ? (Vector2)r.LocalBounds.size : Vector2.zero; }
        }
        internal virtual Vector2 LocalCenter { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, s);
                return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0f));
            }
        }

        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    // A size of zero follows the renderer's bounds, as Unity fits a new collider to the sprite.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }
        public Vector2 center { get; set; }
        public Vector2 offset { get { return center; } set { center = value; } }

        internal override Vector2 LocalSize { get { return size == Vector2.zero ? base.LocalSize : size; } }
        internal override Vector2 LocalCenter { get { return center; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; }
        public Vector2 center { get; set; }
        public Vector2 offset { get { return center; } set { center = value; } }

        private float Radius { get { Vector2 s = base.LocalSize; return radius > 0f ? radius : Math.Max(s.x, s.y) * 0.5f; } }
        internal override Vector2 LocalSize { get { return new Vector2(Radius * 2f, Radius * 2f); } }
        internal override Vector2 LocalCenter { get { return center; } }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 s = transform.lossyScale;
            float r = Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Vector2.Distance(point, bounds.center) <= r;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
        public bool orthographic { get; set; } = true;

        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        // There is no screen: screen points are world points.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }
}
