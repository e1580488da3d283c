// Stand-in for the Unity engine (plain .NET, nothing is drawn): renderers, sprites, materials, text, particles,
// 2D colliders and the camera hold values only.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>
        /// Only name and color are copied, whereas Unity's copy takes the shader and every property
        /// of the source.
        /// </summary>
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

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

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

        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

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

        internal override Bounds LocalBounds { get { return IsAlive(sprite) ? sprite.bounds : base.LocalBounds; } }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";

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

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class CircleCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;

        /// <summary>
        /// Any active Camera is returned, or null, whereas Unity's Camera.main picks an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
    }
}
