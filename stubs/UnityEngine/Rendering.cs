// Stand-in for the Unity engine's rendering side. Nothing is drawn: textures hold their size and pixels
// (LoadImage reads a PNG's or JPG's size, EncodeToPNG writes a real PNG), Camera.Render and ReadPixels draw
// nothing, Animator.Play and ParticleSystem.Play record what was asked, and an orthographic camera maps
// screen points to world points and back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps one flat pixel array, row by row with row 0 at the bottom, which GetPixel
    /// indexes and EncodeToPNG writes out top row first. Renderers copy shared materials on first
    /// access. Camera converts points from its position and orthographicSize alone.
    /// </summary>
    public enum TextureFormat
    {
        ARGB32
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
            : this(width, height)
        {
        }

        void Resize(int w, int h)
        {
            width = Math.Max(1, w);
            height = Math.Max(1, h);
            m_Pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        public void SetPixels32(Color32[] pixels) { pixels.CopyTo(m_Pixels, 0); }
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.RoundToInt(Mathf.Clamp(y, 0, height - 1)) * width + Mathf.RoundToInt(Mathf.Clamp(x, 0, width - 1))]; }
        /// <summary>
        /// Does nothing, because the pixels live only in this array and SetPixels32 takes effect at
        /// once, while Unity uploads them to the GPU here.
        /// </summary>
        public void Apply() { }

        // Reads the picture's size; the pixels are not decoded (they read as opaque white).
        public bool LoadImage(byte[] data)
        {
            int w = 0;
            int h = 0;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                w = BigEndian(data, 16);
                h = BigEndian(data, 20);
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    int marker = data[i + 1];
                    int length = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            if (w <= 0 || h <= 0)
            {
                return false;
            }
            Resize(w, h);
            Array.Fill(m_Pixels, new Color32(255, 255, 255, 255));
            return true;
        }

        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        // Nothing is rendered here: the pixels read from the screen are clear.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Array.Fill(m_Pixels, new Color32(0, 0, 0, 0));
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = m_Pixels[y * width + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24);
            d[i + 1] = (byte)(v >> 16);
            d[i + 2] = (byte)(v >> 8);
            d[i + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buffer = new byte[12 + data.Length];
            WriteBigEndian(buffer, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                buffer[4 + i] = (byte)type[i];
            }
            data.CopyTo(buffer, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buffer[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(buffer, 8 + data.Length, (int)~crc);
            s.Write(buffer, 0, buffer.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void Release() { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// rect, pivot and pixelsPerUnit are ignored here, while Unity stores them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        /// <summary>
        /// Unity has no parameterless constructor and builds materials from a shader or another
        /// material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public Texture mainTexture { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string property, Color value) { m_Colors[property] = value; }
        public Color GetColor(string property) { return m_Colors.TryGetValue(property, out Color c) ? c : Color.white; }
        public void SetFloat(string property, float value) { m_Floats[property] = value; }
    }

    // A renderer's own material is copied from the shared one the first time it is asked for, as in Unity.
    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        bool m_OwnMaterial;
        bool m_OwnMaterials;

        public Material material
        {
            get
            {
                if (!m_OwnMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_OwnMaterial = false;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!m_OwnMaterials)
                {
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                    m_OwnMaterials = true;
                }
                return sharedMaterials;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity's default is 5. Here it is Screen.height / 200, so 1080 rows give 5.4, and
        /// PixelsPerUnit is 1080 / 10.8 = 100.
        /// </summary>
        public float orthographicSize = Screen.height / 200f;
        public RenderTexture targetTexture;

        /// <summary>
        /// With no enabled MainCamera, this creates and keeps one at z -10, where Unity returns
        /// null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                GameObject go = new GameObject("Main Camera");
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0f, 0f, -10f);
                Object.DontDestroyOnLoad(go);
                return go.AddComponent<Camera>();
            }
        }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        /// <summary>
        /// This ignores the camera's rotation and adds p.z to its z, while Unity maps through the
        /// camera's rotation and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + c.x, (p.y - Screen.height / 2f) / PixelsPerUnit + c.y, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        // Nothing is drawn.
        public void Render() { }
    }

    public sealed class Animator : Behaviour
    {
        public readonly List<string> played = new List<string>();

        public void Play(string stateName)
        {
            played.Add(stateName);
            EngineHost.Record("animation: " + name + " " + stateName);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public int playCount;

        public void Play() { playCount++; }
        public void Stop() { }
    }
}
