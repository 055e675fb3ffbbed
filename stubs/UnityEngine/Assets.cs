// Stand-in for the engine's image and material assets: Texture, Texture2D, RenderTexture, Sprite, Material. Nothing is drawn, so a
// texture is a size and a block of pixels (blank unless set); LoadImage reads a PNG or JPEG's size, EncodeToPNG
// writes a real PNG of the pixels. A Sprite is a rectangle of a texture; a Material holds named colours and vectors.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        /// <summary> A blank placeholder, as the stand-in's serialized fields get. </summary>
        public Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and no mipmaps are made, unlike Unity, which builds a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.format = textureFormat; do_Resize(width, height); }

        void do_Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

        public bool Reinitialize(int width, int height) { do_Resize(width, height); return true; }
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge, whatever wrapMode says,
        /// unlike Unity, which repeats them when the wrap mode is Repeat. For example, on a 64 by
        /// 64 texture, GetPixel(70, -3) reads pixel (63, 0).
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        /// <summary>
        /// Empty in this stub, unlike Unity, which uploads the pixels to the GPU; SetPixel and
        /// SetPixels changes are already visible to GetPixel without it.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Both arguments are ignored: no mipmaps are updated, and the pixels stay readable even
        /// when makeNoLongerReadable is true, unlike Unity, which then refuses to give them back.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary> Nothing renders, so the screen or render texture read is blank. </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary> Takes the size of a PNG or JPEG image; its pixels stay blank. False if the bytes are neither. </summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (!get_ImageSize(data, out int w, out int h)) return false;
            do_Resize(w, h);
            return true;
        }

        static bool get_ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            // JPEG: walk the segments to the frame header (SOF0..SOF15 but DHT, JPG, DAC).
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }

        /// <summary> The pixels as an RGBA PNG file. </summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] ihdr = new byte[13];
            put_int(ihdr, 0, width); put_int(ihdr, 4, height);
            // Bit depth 8 and colour type 6 mean 8-bit RGBA, so every texture format is written
            // with an alpha channel, unlike Unity, which writes an RGB24 texture without one.
            ihdr[8] = 8; ihdr[9] = 6;
            write_chunk(png, "IHDR", ihdr);
            write_chunk(png, "IDAT", z.ToArray());
            write_chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void put_int(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void write_chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            put_int(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            put_int(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public enum RenderTextureFormat { ARGB32, Default, RGB565, ARGBHalf }

    /// <summary> A texture that cameras would draw into; RenderTexture.active is what ReadPixels reads. </summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; }
        public RenderTextureFormat format { get; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        /// <summary>
        /// Empty in this stub, unlike Unity, which frees the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary> Copies (scales) a texture into a render texture: nothing is drawn headless. </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary> A blank placeholder, as the stand-in's serialized fields get. </summary>
        public Sprite() : this(new Texture2D(), new Rect(0f, 0f, 64f, 64f), new Vector2(32f, 32f), 100f) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture; this.rect = rect; this.pivot = pivot; this.pixelsPerUnit = pixelsPerUnit;
        }

        /// <summary> pivot is given normalised (0..1) and kept in pixels, as the engine does. </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit) { name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material() { color = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source.vectors) vectors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale
        {
            get => vectors.TryGetValue("_MainTex_ST", out Vector4 st) ? new Vector2(st.x, st.y) : Vector2.one;
            set { Vector2 o = mainTextureOffset; vectors["_MainTex_ST"] = new Vector4(value.x, value.y, o.x, o.y); }
        }
        public Vector2 mainTextureOffset
        {
            get => vectors.TryGetValue("_MainTex_ST", out Vector4 st) ? new Vector2(st.z, st.w) : Vector2.zero;
            set { Vector2 s = mainTextureScale; vectors["_MainTex_ST"] = new Vector4(s.x, s.y, value.x, value.y); }
        }

        /// <summary>
        /// True only for names set on this material or copied from its source, such as "_Color"
        /// from the default constructor, unlike Unity, which asks the material's shader.
        /// </summary>
        public bool HasProperty(string name) => vectors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        public void SetColor(string name, Color value) => vectors[name] = value;
        public Color GetColor(string name) => vectors.TryGetValue(name, out Vector4 v) ? (Color)v : Color.clear;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }
}
