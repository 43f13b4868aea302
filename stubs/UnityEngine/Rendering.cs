// Stand-in for Unity's rendering side, which keeps state only: Camera (orthographic viewport
// maths on a 1920x1080 screen), renderers, materials, placeholder assets, Animator,
// ParticleSystem, Grid and the URP 2D Light2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps rendering state in memory. The camera maps world points to viewport points from its
    /// position, orthographic size and aspect, materials hold properties and keywords in
    /// collections, and the other components only record what they are set to.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");

        public float aspect => 1920f * rect.width / (1080f * rect.height);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f,
                (position.y - c.y) / (2f * orthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        internal readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) => name = shader.name;

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_Properties)
            {
                m_Properties[p.Key] = p.Value;
            }
            m_Keywords.UnionWith(mat.m_Keywords);
        }

        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public void SetFloat(string name, float value) => m_Properties[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => m_Properties[name + "_ST"] = value;
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public float GetFloat(string name) => m_Properties.TryGetValue(name, out object v) ? (float)v : 0f;
        public Vector2 GetTextureOffset(string name) => m_Properties.TryGetValue(name + "_ST", out object v) ? (Vector2)v : Vector2.zero;

        public override string ToString() =>
            name + string.Concat(m_Keywords.Select(k => " " + k)) + string.Concat(m_Properties.Select(p => " " + p.Key + "=" + p.Value));
    }

    public class MaterialPropertyBlock { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        [System.NonSerialized] private Material m_Instance;

        /// <summary>This renderer's own material instance, made on first use.</summary>
        public Material material => m_Instance ??= new Material(Shader.Find("Sprites-Default"));

        /// <summary>
        /// Both methods do nothing, so a block passed to GetPropertyBlock is left unfilled, unlike
        /// Unity, which copies the renderer's values into it.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public int sortingOrder;
        public bool flipX;
    }

    public struct AnimatorStateInfo
    {
        /// <summary>The stand-in's states carry no tags.</summary>
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] internal readonly SortedDictionary<string, object> m_Parameters = new SortedDictionary<string, object>();

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public void SetTrigger(string name) => m_Parameters[name] = "trigger";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        public override string ToString() => string.Join(" ", m_Parameters.Select(p => p.Key + "=" + p.Value));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    /// <summary>A grid of unit cells whose origin is its transform's position.</summary>
    public class Grid : Behaviour
    {
        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 p = position - transform.position;
            return new Vector3Int((int)System.MathF.Floor(p.x), (int)System.MathF.Floor(p.y), (int)System.MathF.Floor(p.z));
        }

        public Vector3 CellToWorld(Vector3Int cell) => transform.position + cell;
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1f;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Namespace placeholder: the game's scripts import it but use none of its types.</summary>
    internal static class RenderingNamespace { }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>Namespace placeholder: the game's scripts import it but use none of its types.</summary>
    internal static class UniversalNamespace { }
}
