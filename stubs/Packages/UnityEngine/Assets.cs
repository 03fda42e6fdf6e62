// Stand-in for UnityEngine: assets (sprites, textures, audio, materials, text) and Resources. Art is a blank named placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] encoded;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            this.format = format;
            pixels = new Color32[this.width * this.height];
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
        public bool isReadable => true;

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            encoded = data;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (var i = 2; i + 8 < data.Length; i++)
                    if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
            }
            else return false;
            // Only the size is read from the header and the pixels stay blank, unlike Unity, which
            // decodes the image.
            pixels = new Color32[Math.Max(1, width) * Math.Max(1, height)];
            return true;
        }
        public void LoadRawTextureData(byte[] data) { }
        public byte[] GetRawTextureData() => pixels.SelectMany(p => new[] { p.r, p.g, p.b, p.a }).ToArray();
        public byte[] EncodeToPNG() => encoded ?? Png.Encode(width, height, pixels);
        /// <summary>
        /// Gives PNG bytes, unlike Unity, which encodes a JPEG.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Takes the nearest pixel with clamped coordinates, unlike Unity, which blends
        /// neighbouring texels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) { pixels[y * width + x] = c; encoded = null; } }
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var result = new Color[w * h];
            for (var j = 0; j < h; j++) for (var i = 0; i < w; i++) result[j * w + i] = GetPixel(x + i, y + j);
            return result;
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels(Color[] colors) { for (var i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; encoded = null; }
        public void SetPixels(int x, int y, int w, int h, Color[] colors) { for (var j = 0; j < h; j++) for (var i = 0; i < w; i++) SetPixel(x + i, y + j, colors[j * w + i]); }
        public void SetPixels32(Color32[] colors) { for (var i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; encoded = null; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; encoded = null; return true; }
        public bool Reinitialize(int w, int h) => Resize(w, h);
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void Compress(bool highQuality) { }
    }

    /// <summary>A minimal PNG encoder (stored deflate blocks) so that pictures written by the code are real files.</summary>
    internal static class Png
    {
        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a);
                }
            }
            var zipped = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(zipped, System.IO.Compression.CompressionLevel.Fastest, true))
                z.Write(raw.ToArray(), 0, (int)raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            var crc = new byte[4]; WriteInt(crc, 0, (int)Crc(body)); s.Write(crc);
        }
        static uint Crc(byte[] data)
        {
            var c = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                c ^= b;
                for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFFu;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// The size is in pixels around the origin and ignores pixelsPerUnit and pivot, unlike
        /// Unity.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        internal static Sprite Placeholder(string name) { var t = new Texture2D(2, 2) { name = name }; var s = Create(t, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
    }
    public enum SpriteMeshType { FullRect, Tight }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 2;
        public int frequency { get; internal set; } = 44100;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        /// <summary>
        /// Leaves the array untouched, unlike Unity, which copies the samples into it.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) => true;
        public bool SetData(float[] data, int offsetSamples) => true;
    }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class Shader : Object
    {
        /// <summary>
        /// Never null, unlike Unity, which gives null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; if (source != null) foreach (var kv in source.properties) properties[kv.Key] = kv.Value; color = source?.color ?? Color.white; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetColor(string n, Color c) { properties[n] = c; if (n == "_Color") color = c; }
        /// <summary>
        /// This is keyed by the id's digits, so GetColor by name does not see it; in Unity a name
        /// and its id reach the same property.
        /// </summary>
        public void SetColor(int id, Color c) => properties[id.ToString()] = c;
        public Color GetColor(string n) => properties.TryGetValue(n, out var v) && v is Color c ? c : n == "_Color" ? color : Color.white;
        public void SetFloat(string n, float f) => properties[n] = f;
        public void SetFloat(int id, float f) => properties[id.ToString()] = f;
        public float GetFloat(string n) => properties.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInt(string n, int i) => properties[n] = i;
        public void SetTexture(string n, Texture t) { properties[n] = t; if (n == "_MainTex") mainTexture = t; }
        public void SetTexture(int id, Texture t) => properties[id.ToString()] = t;
        public Texture GetTexture(string n) => properties.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetVector(string n, Vector4 v) => properties[n] = v;
        public void SetTextureOffset(string n, Vector2 v) => properties[n + "_ST"] = v;
        /// <summary>
        /// Always true, unlike Unity, which asks the shader.
        /// </summary>
        public bool HasProperty(string n) => true;
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
    }

    public class Font : Object { }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Loads a registered prefab, a text file under Resources, or a blank named placeholder for art and sound.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = Engine.LoadPrefab(path);
                if (prefab != null)
                    return typeof(Component).IsAssignableFrom(type) ? (Object)prefab.GetComponent(type) : prefab;
                if (type != typeof(Object)) return null;
            }
            var registered = Engine.LoadAsset(path);
            if (registered != null && type.IsInstanceOfType(registered)) return registered;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var file = TextFile(path);
                if (file != null) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                if (type == typeof(TextAsset)) return null;
            }
            var name = Path.GetFileName(path);
            // A path with nothing registered still yields a named placeholder for these types,
            // unlike Unity, which gives null.
            if (type == typeof(Sprite)) return Sprite.Placeholder(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 2, 44100, false);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(Font)) return new Font { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            return null;
        }

        static string TextFile(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Finished before returning, unlike Unity, which completes over later frames.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }
        /// <summary>
        /// Always empty, unlike Unity, which loads every asset at the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.FindObjectsOfType(type);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
