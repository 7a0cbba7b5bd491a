// A stand-in for the Unity engine: cameras, textures, render textures and sprites. Nothing is
// drawn: cameras "render" by sending OnPreCull, OnPreRender and OnPostRender to their object's
// scripts, render targets read back blank, and Texture2D writes and reads real PNG files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private Rect? pixelRectValue;
        private float? aspectValue;

        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera, active in the hierarchy, tagged "MainCamera".</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled && camera.CompareTag("MainCamera"));

        /// <summary>The part of the screen (or target texture) drawn into; the whole of it by default.</summary>
        public Rect pixelRect
        {
            get => pixelRectValue ?? new Rect(0, 0, TargetWidth, TargetHeight);
            set => pixelRectValue = value;
        }

        /// <summary>Width over height of the pixel rect unless set.</summary>
        public float aspect
        {
            get
            {
                if (aspectValue.HasValue) return aspectValue.Value;
                var rect = pixelRect;
                return rect.height > 0 ? rect.width / rect.height : (float)Screen.width / Screen.height;
            }
            set => aspectValue = value;
        }

        private int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>
        /// Orthographic projection onto Screen.width x Screen.height: the camera's position is the
        /// screen's centre, orthographicSize is half the view's height; z is the distance in front.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var halfHeight = orthographicSize;
            var halfWidth = orthographicSize * Screen.width / Screen.height;
            var origin = transform.position;
            var x = (position.x - origin.x) / (2f * halfWidth) * Screen.width + Screen.width * 0.5f;
            var y = (position.y - origin.y) / (2f * halfHeight) * Screen.height + Screen.height * 0.5f;
            return new Vector3(x, y, position.z - origin.z);
        }

        /// <summary>Renders this camera now: OnPreCull, OnPreRender, OnPostRender reach its object's scripts.</summary>
        public void Render()
        {
            if (gameObject == null || destroyed) return;
            Send("OnPreCull");
            Send("OnPreRender");
            Send("OnPostRender");
        }

        // Scripts that have not run Start yet are skipped, as for LateUpdate.
        private void Send(string message)
        {
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                if (behaviour.enabled && behaviour.started && !behaviour.destroyed) Engine.SendMessage(behaviour, message);
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void JoinEngine()
        {
            Engine.AfterLateUpdate += AfterLateUpdate;
            Engine.ResetHooks += () =>
            {
                RenderTexture.active = null;
                Cinemachine.CinemachineCore.ResetState();
            };
        }

        /// <summary>After LateUpdate: the virtual camera moves the main camera, then every enabled camera renders.</summary>
        private static void AfterLateUpdate()
        {
            Cinemachine.CinemachineCore.UpdateVirtualCameras();
            RenderAll();
        }

        /// <summary>Renders every enabled camera active in the hierarchy, lowest depth first.</summary>
        public static void RenderAll()
        {
            var cameras = FindObjectsOfType<Camera>().Where(camera => camera.enabled).ToArray();
            foreach (var camera in cameras.OrderBy(camera => camera.depth))
            {
                if (camera && camera.isActiveAndEnabled) camera.Render();
            }
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A render target. Nothing is drawn into it: reading it back gives blank pixels.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    /// <summary>Pixels in rows from the bottom up, as the engine keeps them.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;
        private int widthValue;
        private int heightValue;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public override int width { get => widthValue; set { } }
        public override int height { get => heightValue; set { } }

        private bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.R16;

        // A texture is at least 1x1: a zero-sized request gives a single pixel.
        private void Resize(int width, int height)
        {
            widthValue = Math.Max(1, width);
            heightValue = Math.Max(1, height);
            pixels = new Color[widthValue * heightValue];
            var blank = HasAlpha ? Color.clear : Color.black;
            for (var i = 0; i < pixels.Length; i++) pixels[i] = blank;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
            pixels[y * widthValue + x] = Normalize(color);
        }

        private Color Normalize(Color color) => HasAlpha ? color : new Color(color.r, color.g, color.b, 1f);

        /// <summary>
        /// Copies a rectangle of the active render target (the screen when none) to (destX, destY).
        /// Nothing is ever drawn, so the copied pixels are blank: clear, or black without alpha.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var blank = Normalize(Color.clear);
            var sourceWidth = RenderTexture.active != null ? RenderTexture.active.width : Screen.width;
            var sourceHeight = RenderTexture.active != null ? RenderTexture.active.height : Screen.height;
            for (var y = 0; y < (int)source.height; y++)
            {
                for (var x = 0; x < (int)source.width; x++)
                {
                    var sx = (int)source.x + x;
                    var sy = (int)source.y + y;
                    if (sx < 0 || sy < 0 || sx >= sourceWidth || sy >= sourceHeight) continue;
                    SetPixel(destX + x, destY + y, blank);
                }
            }
        }

        public void Apply() { }

        /// <summary>A real PNG: 8-bit RGB (formats without alpha) or RGBA, rows from the top.</summary>
        public byte[] EncodeToPNG() => Png.Encode(widthValue, heightValue, pixels, HasAlpha);

        /// <summary>
        /// Reads a PNG: the texture takes its size and pixels (8-bit, non-interlaced images are
        /// decoded; others keep blank pixels). False, and the texture unchanged, for anything else.
        /// </summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!Png.TryDecode(data, out var width, out var height, out var decoded, out var hasAlpha)) return false;
            format = hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Resize(width, height);
            if (decoded != null) pixels = decoded;
            return true;
        }
    }

    /// <summary>PNG writing and reading for Texture2D.</summary>
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] crcTable;

        internal static byte[] Encode(int width, int height, Color[] pixels, bool alpha)
        {
            var channels = alpha ? 4 : 3;
            var raw = new byte[height * (width * channels + 1)];
            var offset = 0;
            for (var row = height - 1; row >= 0; row--)
            {
                raw[offset++] = 0; // filter: none
                for (var x = 0; x < width; x++)
                {
                    var c = pixels[row * width + x];
                    raw[offset++] = ToByte(c.r);
                    raw[offset++] = ToByte(c.g);
                    raw[offset++] = ToByte(c.b);
                    if (alpha) raw[offset++] = ToByte(c.a);
                }
            }

            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, true)) zlib.Write(raw, 0, raw.Length);
                compressed = buffer.ToArray();
            }

            var header = new byte[13];
            WriteUInt32(header, 0, (uint)width);
            WriteUInt32(header, 4, (uint)height);
            header[8] = 8;                          // bit depth
            header[9] = (byte)(alpha ? 6 : 2);      // colour type: RGBA or RGB
            header[10] = 0; header[11] = 0; header[12] = 0;

            using (var output = new MemoryStream())
            {
                output.Write(Signature, 0, Signature.Length);
                WriteChunk(output, "IHDR", header);
                WriteChunk(output, "IDAT", compressed);
                WriteChunk(output, "IEND", Array.Empty<byte>());
                return output.ToArray();
            }
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels, out bool hasAlpha)
        {
            width = height = 0;
            pixels = null;
            hasAlpha = false;
            if (data == null || data.Length < 33) return false;
            for (var i = 0; i < Signature.Length; i++) if (data[i] != Signature[i]) return false;

            int bitDepth = 0, colourType = 0, interlace = 0;
            var idat = new MemoryStream();
            var offset = 8;
            var sawHeader = false;
            while (offset + 12 <= data.Length)
            {
                var length = (int)ReadUInt32(data, offset);
                var type = System.Text.Encoding.ASCII.GetString(data, offset + 4, 4);
                var body = offset + 8;
                if (length < 0 || body + length + 4 > data.Length) return false;
                if (type == "IHDR")
                {
                    width = (int)ReadUInt32(data, body);
                    height = (int)ReadUInt32(data, body + 4);
                    bitDepth = data[body + 8];
                    colourType = data[body + 9];
                    interlace = data[body + 12];
                    sawHeader = true;
                }
                else if (type == "IDAT") idat.Write(data, body, length);
                else if (type == "IEND") break;
                offset = body + length + 4;
            }
            if (!sawHeader || width <= 0 || height <= 0) return false;
            hasAlpha = colourType == 4 || colourType == 6 || colourType == 3;

            var channels = colourType switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
            if (bitDepth != 8 || channels == 0 || interlace != 0) return true; // size only

            try
            {
                var stride = width * channels;
                var raw = new byte[height * (stride + 1)];
                idat.Position = 0;
                using (var zlib = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    var read = 0;
                    while (read < raw.Length)
                    {
                        var n = zlib.Read(raw, read, raw.Length - read);
                        if (n <= 0) return true; // truncated: size only
                        read += n;
                    }
                }

                var previous = new byte[stride];
                var current = new byte[stride];
                var result = new Color[width * height];
                for (var row = 0; row < height; row++)
                {
                    var start = row * (stride + 1);
                    var filter = raw[start];
                    for (var i = 0; i < stride; i++)
                    {
                        int x = raw[start + 1 + i];
                        int a = i >= channels ? current[i - channels] : 0;
                        int b = previous[i];
                        int c = i >= channels ? previous[i - channels] : 0;
                        switch (filter)
                        {
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) / 2; break;
                            case 4: x += Paeth(a, b, c); break;
                        }
                        current[i] = (byte)x;
                    }

                    var y = height - 1 - row;
                    for (var px = 0; px < width; px++)
                    {
                        var p = px * channels;
                        Color colour;
                        switch (channels)
                        {
                            case 1: colour = new Color(current[p] / 255f, current[p] / 255f, current[p] / 255f, 1f); break;
                            case 2: colour = new Color(current[p] / 255f, current[p] / 255f, current[p] / 255f, current[p + 1] / 255f); break;
                            case 3: colour = new Color(current[p] / 255f, current[p + 1] / 255f, current[p + 2] / 255f, 1f); break;
                            default: colour = new Color(current[p] / 255f, current[p + 1] / 255f, current[p + 2] / 255f, current[p + 3] / 255f); break;
                        }
                        result[y * width + px] = colour;
                    }
                    var swap = previous; previous = current; current = swap;
                }
                pixels = result;
            }
            catch (InvalidDataException)
            {
                pixels = null; // size only
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            var p = a + b - c;
            var pa = Math.Abs(p - a);
            var pb = Math.Abs(p - b);
            var pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc) return a;
            return pb <= pc ? b : c;
        }

        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            var length = new byte[4];
            WriteUInt32(length, 0, (uint)body.Length);
            output.Write(length, 0, 4);
            output.Write(typeBytes, 0, 4);
            output.Write(body, 0, body.Length);
            var crc = Crc32(Crc32(0xFFFFFFFFu, typeBytes), body) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteUInt32(crcBytes, 0, crc);
            output.Write(crcBytes, 0, 4);
        }

        private static uint Crc32(uint crc, byte[] bytes)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    var c = n;
                    for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            foreach (var b in bytes) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadUInt32(byte[] buffer, int offset) =>
            (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>The pivot in pixels from the rect's bottom-left corner, as the engine gives it.</summary>
        public Vector2 pivot { get; private set; }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        /// <summary>pivot is normalized (0..1) within rect, as in the engine.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture.name,
            };
        }

        /// <summary>The host's blank art: a named sprite of a size in pixels on a blank texture, pivot at its centre.</summary>
        public static Sprite Blank(string name, int widthPixels, int heightPixels, float pixelsPerUnit = 100f)
        {
            var texture = new Texture2D(widthPixels, heightPixels) { name = name };
            var sprite = Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
            sprite.name = name;
            return sprite;
        }
    }
}
