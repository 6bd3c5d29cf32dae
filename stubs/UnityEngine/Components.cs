// Stand-in for the Unity engine's built-in components that hold values: Camera, Light, Animator, renderers, ParticleSystem, TextMesh, colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plain orthographic math: the screen's height spans 2 * orthographicSize world units around the camera's position.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Transform t = transform;
            float k = UnitsPerPixel;
            // Always orthographic math from orthographicSize; Unity uses the camera's own
            // projection, perspective included.
            return t.position + t.right * ((p.x - Screen.width / 2f) * k) + t.up * ((p.y - Screen.height / 2f) * k) + t.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 d = p - t.position, r = t.right, u = t.up, f = t.forward;
            float k = UnitsPerPixel;
            return new Vector3((d.x * r.x + d.y * r.y + d.z * r.z) / k + Screen.width / 2f,
                               (d.x * u.x + d.y * u.y + d.z * u.z) / k + Screen.height / 2f,
                               d.x * f.x + d.y * f.y + d.z * f.z);
        }

        /// <summary>
        /// Ignores p and gives a default Ray; Unity returns the ray from the camera through that
        /// screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(); }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Every state lasts this long (art is absent).</summary>
        public float length { get { return 1f; } }
    }

    /// <summary>Float parameters are stored; the others are not read back.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetInteger(string name, int value) { }
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = { new Material("Default-Material") };
        bool m_Instanced;

        /// <summary>This renderer's own copies of its materials, made on first use (as Unity's .material does).</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Object.Instantiate(m_Materials[i]);
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = true; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }

        internal override void ResetEngineState() { m_Instanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Both do nothing here; in Unity they start and stop the system's emission.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Collider : Component
    {
        /// <summary>
        /// A zero-size box at the object's position; Unity gives the world-space bounds of the
        /// collider's actual shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>Bounds from center and size (scaled by the object's scale, no rotation).</summary>
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
            }
        }
    }
}
