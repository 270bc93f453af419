// Stand-in for Unity's built-in components and assets: renderers, meshes, colliders, lights, audio,
// particles, cameras, materials, shaders, textures and sprites. Nothing is drawn, simulated or heard:
// these only hold what they are given.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }
    public enum AudioRolloffMode { Logarithmic, Linear }
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum ParticleSystemRenderMode { Billboard, Mesh = 4 }
    public enum ParticleSystemShapeType { Sphere = 0, Cone = 4 }
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }

        /// <summary>The renderer's own material: the first read makes a copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }

        [NonSerialized] private bool ownMaterial;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Mesh mesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class LODGroup : Component { }
    public class Rigidbody : Component { }
    public class Collider : Component { }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class MeshCollider : Collider { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float range = 10f;
        public float intensity = 1f;
        public LightShadows shadows;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera in the scene.</summary>
        public static Camera main
        {
            get
            {
                // Cameras are taken in root order with no tag check, so any enabled camera can be
                // returned; Unity's Camera.main returns only an enabled camera tagged MainCamera.
                foreach (Camera c in Object.FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c.enabled) return c;
                return null;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public float dopplerLevel = 1f;
        public AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private bool playing;

        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// Play only sets a flag that stays set until Pause, and nothing is heard; in Unity
        /// isPlaying turns false once a non-looping clip reaches its end.
        /// </summary>
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
    }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);

        public float[] samples;
        public int channels, frequency;

        /// <summary>A clip that is not streamed is filled by its reader once, at creation.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            AudioClip clip = new AudioClip { name = name, channels = channels, frequency = frequency, samples = new float[lengthSamples * channels] };
            // The stream flag is ignored: the reader fills the whole buffer once even for a
            // streamed clip, which Unity would instead read piece by piece during playback.
            if (pcmreadercallback != null) pcmreadercallback(clip.samples);
            return clip;
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;
        public bool loop = true, playOnAwake = true;
        public float duration = 5f, gravityModifier, angle = 25f, radius = 1f;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace;
        public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f;
        public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        public Burst[] bursts = new Burst[0];

        internal override void OnAdded()
        {
            if (GetComponent<ParticleSystemRenderer>() == null) gameObject.AddComponent<ParticleSystemRenderer>();
        }

        public bool isPlaying { get { return playing; } }
        public MainModule main { get { return new MainModule { ps = this }; } }
        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public ShapeModule shape { get { return new ShapeModule { ps = this }; } }
        public void Play() { playing = true; }
        /// <summary>
        /// Both arguments are ignored, so child systems keep playing, whereas Unity's Stop also
        /// stops children when withChildren is true.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { playing = false; }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct Burst
        {
            public float time;
            public short count;
            public Burst(float time, short count) { this.time = time; this.count = count; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.simulationSpace; } set { ps.simulationSpace = value; } }
            /// <summary>
            /// Only constantMax is kept, so a range set here collapses to one number, while Unity
            /// keeps the whole MinMaxCurve.
            /// </summary>
            public MinMaxCurve gravityModifier { get { return ps.gravityModifier; } set { ps.gravityModifier = value.constantMax; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
            public void SetBursts(Burst[] bursts) { ps.bursts = (Burst[])bursts.Clone(); }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public ParticleSystemShapeType shapeType { get { return ps.shapeType; } set { ps.shapeType = value; } }
            public float angle { get { return ps.angle; } set { ps.angle = value; } }
            public float radius { get { return ps.radius; } set { ps.radius = value; } }
        }
    }

    public sealed class Mesh : Object
    {
        private static readonly Dictionary<PrimitiveType, Mesh> primitives = new Dictionary<PrimitiveType, Mesh>();

        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        /// <summary>
        /// Every primitive type maps to one cached mesh with no vertices or triangles, shared by
        /// all objects made by CreatePrimitive, unlike Unity's built-in meshes, which carry
        /// geometry.
        /// </summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            Mesh mesh;
            if (!primitives.TryGetValue(type, out mesh)) primitives[type] = mesh = new Mesh { name = type.ToString() };
            return mesh;
        }

        public void RecalculateBounds() { }
        public void RecalculateTangents() { }
    }

    public sealed class Shader : Object
    {
        internal readonly HashSet<string> properties = new HashSet<string>();
        internal readonly List<string> textures = new List<string>();

        private static readonly Shader standard = new Shader("Standard",
            new[] { "_Color", "_EmissionColor", "_Metallic", "_Glossiness", "_GlossMapScale" },
            new[] { "_MainTex", "_BumpMap", "_EmissionMap" });

        private Shader(string name, string[] values, string[] textureNames)
        {
            this.name = name;
            properties.UnionWith(values);
            properties.UnionWith(textureNames);
            textures.AddRange(textureNames);
        }

        /// <summary>
        /// Any name but Standard gives null, even where Unity would find a built-in shader by that
        /// name.
        /// </summary>
        public static Shader Find(string name) { return name == standard.name ? standard : null; }
    }

    public class Material : Object
    {
        internal static readonly Material Default = new Material(Shader.Find("Standard")) { name = "Default-Material" };

        public Shader shader;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            values["_Color"] = Color.white;
            values["_MainTextureScale"] = Vector2.one;
            values["_MainTextureOffset"] = Vector2.zero;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            values = new Dictionary<string, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return (Vector2)values["_MainTextureScale"]; } set { values["_MainTextureScale"] = value; } }
        public Vector2 mainTextureOffset { get { return (Vector2)values["_MainTextureOffset"]; } set { values["_MainTextureOffset"] = value; } }

        public bool HasProperty(string name) { return shader != null && shader.properties.Contains(name); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { object v; return values.TryGetValue(name, out v) ? (Color)v : new Color(0f, 0f, 0f, 0f); }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { object v; return values.TryGetValue(name, out v) ? v as Texture : null; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) ? (float)v : 0f; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public string[] GetTexturePropertyNames() { return shader != null ? shader.textures.ToArray() : new string[0]; }
    }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public sealed class Texture2D : Texture
    {
        public readonly TextureFormat format;
        private Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color32[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
                pixels[i] = new Color32(Byte(colors[i].r), Byte(colors[i].g), Byte(colors[i].b), Byte(colors[i].a));
        }

        private static byte Byte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTextureFormat format;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture { width = width, height = height, format = format };
        }

        /// <summary>
        /// Textures are never pooled: GetTemporary always makes a new one, and release only marks
        /// it destroyed, so it compares equal to null afterwards.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { temp.destroyed = true; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Empty: no pixels are copied into dest, unlike Unity's Blit.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
