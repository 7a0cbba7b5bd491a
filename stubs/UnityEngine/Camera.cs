// A stand-in for the Unity engine: cameras, textures, render textures and sprites. Nothing is
// drawn: cameras "render" by sending OnPreCull, OnPreRender and OnPostRender to their object's
// scripts, the screen reads back blank, and Texture2D writes and reads real PNG files
// through the StbImageWriteSharp and StbImageSharp packages.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private Rect? pixelRectValue;

        public float orthographicSize { get; set; } = 5f;

        /// <summary>Always null: every camera draws to the screen.</summary>
        public RenderTexture targetTexture { get; }

        /// <summary>The first enabled camera, active in the hierarchy, tagged "MainCamera".</summary>
        public static Camera main =>
            FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled && camera.CompareTag("MainCamera"));

        /// <summary>The part of the screen drawn into; the whole of it by default.</summary>
        public Rect pixelRect
        {
            get => pixelRectValue ?? new Rect(0, 0, Screen.width, Screen.height);
            set => pixelRectValue = value;
        }

        /// <summary>The part of the screen drawn into, as shares of its width and height.</summary>
        public Rect rect
        {
            set => pixelRect = new Rect(value.x * Screen.width, value.y * Screen.height, value.width * Screen.width, value.height * Screen.height);
        }

        /// <summary>Width over height of the pixel rect.</summary>
        public float aspect
        {
            get
            {
                var rect = pixelRect;
                return rect.height > 0 ? rect.width / rect.height : (float)Screen.width / Screen.height;
            }
        }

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

        /// <summary>Renders every enabled camera active in the hierarchy.</summary>
        public static void RenderAll()
        {
            foreach (var camera in FindObjectsOfType<Camera>())
            {
                if (camera.isActiveAndEnabled) camera.Render();
            }
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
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

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        private bool HasAlpha => format != TextureFormat.RGB24;

        // A texture is at least 1x1: a zero-sized request gives a single pixel.
        private void Resize(int newWidth, int newHeight)
        {
            width = Math.Max(1, newWidth);
            height = Math.Max(1, newHeight);
            pixels = new Color[width * height];
            var blank = HasAlpha ? Color.clear : Color.black;
            for (var i = 0; i < pixels.Length; i++) pixels[i] = blank;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = Normalize(color);
        }

        private Color Normalize(Color color) => HasAlpha ? color : new Color(color.r, color.g, color.b, 1f);

        /// <summary>
        /// Copies a rectangle of the screen to (destX, destY). Nothing is ever drawn, so the copied
        /// pixels are blank: clear, or black without alpha.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var blank = Normalize(Color.clear);
            for (var y = 0; y < (int)source.height; y++)
            {
                for (var x = 0; x < (int)source.width; x++)
                {
                    var sx = (int)source.x + x;
                    var sy = (int)source.y + y;
                    if (sx < 0 || sy < 0 || sx >= Screen.width || sy >= Screen.height) continue;
                    SetPixel(destX + x, destY + y, blank);
                }
            }
        }

        public void Apply() { }

        /// <summary>A real PNG: 8-bit RGB (formats without alpha) or RGBA, rows from the top.</summary>
        public byte[] EncodeToPNG()
        {
            var alpha = HasAlpha;
            var channels = alpha ? 4 : 3;
            var raw = new byte[width * height * channels];
            var offset = 0;
            for (var row = height - 1; row >= 0; row--)
            {
                for (var x = 0; x < width; x++)
                {
                    var c = pixels[row * width + x];
                    raw[offset++] = ToByte(c.r);
                    raw[offset++] = ToByte(c.g);
                    raw[offset++] = ToByte(c.b);
                    if (alpha) raw[offset++] = ToByte(c.a);
                }
            }
            using (var output = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(raw, width, height,
                    alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, output);
                return output.ToArray();
            }
        }

        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);

        /// <summary>
        /// Reads a PNG (or another image the decoder knows): the texture takes its size and pixels.
        /// False, and the texture unchanged, for anything else.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            var hasAlpha = image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha || image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
            format = hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Resize(image.Width, image.Height);
            var d = image.Data;
            for (var row = 0; row < image.Height; row++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    var p = (row * image.Width + x) * 4;
                    pixels[(image.Height - 1 - row) * image.Width + x] = new Color(d[p] / 255f, d[p + 1] / 255f, d[p + 2] / 255f, d[p + 3] / 255f);
                }
            }
            return true;
        }
    }

    public class Sprite : Object
    {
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
            return Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        }
    }
}
