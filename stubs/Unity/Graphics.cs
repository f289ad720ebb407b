// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, renderers, particle systems,
// animators, cameras and screen capture. Keeps data and computes what the game reads back; draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Base of every texture: only the size is shared.</summary>
    public class Texture : Object
    {
        protected Texture() { }

        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    /// <summary>
    /// A texture that keeps its pixels in memory. Pixels are stored row by row starting with the
    /// bottom row, so the pixel (x, y) is at index y * width + x, as in the engine.
    /// </summary>
    public class Texture2D : Texture
    {
        int w;
        int h;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        // Makes a blank (white) pixel array of the given size.
        void Resize(int width, int height)
        {
            w = Math.Max(0, width);
            h = Math.Max(0, height);
            pixels = new Color[w * h];
            Color white = new Color(1f, 1f, 1f, 1f);
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = white;
        }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0)
                return new Color(0f, 0f, 0f, 0f);
            x = Math.Clamp(x, 0, w - 1);
            y = Math.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h)
                return;
            pixels[y * w + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * w + x, result, row * blockWidth, blockWidth);
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, w, h, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null)
                throw new ArgumentNullException(nameof(colors));
            if (colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * w + x, blockWidth);
        }

        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                result[i] = pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null)
                throw new ArgumentNullException(nameof(colors));
            if (colors.Length < pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        /// <summary>Would upload the pixels to the graphics card; here the pixels are already final.</summary>
        public void Apply() { }

        /// <summary>The pixels as a PNG file (in the engine an ImageConversion extension).</summary>
        public byte[] EncodeToPNG()
        {
            byte[] rgba = ToTopDownBytes(4);
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, w, h,
                    StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>The pixels as a JPEG file (in the engine an ImageConversion extension).</summary>
        public byte[] EncodeToJPG(int quality = 75)
        {
            byte[] rgb = ToTopDownBytes(3);
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(rgb, w, h,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, Math.Clamp(quality, 1, 100));
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes a PNG/JPG (or other format the decoder knows) into this texture, taking its size.
        /// Returns false, leaving the texture as it was, when the data cannot be decoded.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
                return false;

            int iw = image.Width, ih = image.Height;
            w = iw;
            h = ih;
            pixels = new Color[iw * ih];
            byte[] src = image.Data;
            for (int y = 0; y < ih; y++)
            {
                int fileRow = ih - 1 - y; // files start at the top, textures at the bottom
                for (int x = 0; x < iw; x++)
                {
                    int s = (fileRow * iw + x) * 4;
                    pixels[y * iw + x] = new Color(src[s] / 255f, src[s + 1] / 255f, src[s + 2] / 255f, src[s + 3] / 255f);
                }
            }
            return true;
        }

        protected internal override Object Copy()
        {
            Texture2D copy = (Texture2D)base.Copy();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        // Bytes for an image file: top row first, 'components' bytes per pixel (RGB or RGBA).
        byte[] ToTopDownBytes(int components)
        {
            byte[] result = new byte[w * h * components];
            for (int y = 0; y < h; y++)
            {
                int fileRow = h - 1 - y;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int d = (fileRow * w + x) * components;
                    result[d] = c.r;
                    result[d + 1] = c.g;
                    result[d + 2] = c.b;
                    if (components == 4)
                        result[d + 3] = c.a;
                }
            }
            return result;
        }

        void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
                throw new ArgumentException("Texture rectangle is out of bounds");
        }
    }

    /// <summary>A rectangle of a texture shown as a picture.</summary>
    public class Sprite : Object
    {
        Texture2D tex;
        Rect area;
        Vector2 pivotPixels;
        float ppu;

        Sprite() { }

        /// <summary>pivot is normalised (0..1 of the rectangle); pixelsPerUnit maps pixels to world units.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite s = new Sprite();
            s.tex = texture;
            s.area = rect;
            s.pivotPixels = new Vector2(rect.width * pivot.x, rect.height * pivot.y);
            s.ppu = pixelsPerUnit;
            return s;
        }

        public Texture2D texture { get { return tex; } }
        public Rect rect { get { return area; } }
        public Rect textureRect { get { return area; } }
        /// <summary>The pivot in pixels from the rectangle's bottom-left corner.</summary>
        public Vector2 pivot { get { return pivotPixels; } }
        public float pixelsPerUnit { get { return ppu; } }

        /// <summary>The sprite's extent in its own local units, relative to the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                float sx = area.width / ppu, sy = area.height / ppu;
                float cx = (area.width * 0.5f - pivotPixels.x) / ppu;
                float cy = (area.height * 0.5f - pivotPixels.y) / ppu;
                return new Bounds(new Vector3(cx, cy, 0f), new Vector3(sx, sy, 0f));
            }
        }
    }

    /// <summary>Surface settings of a renderer: a texture with its tiling and offset. Instantiate copies it, sharing the texture.</summary>
    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        public Vector2 mainTextureOffset = new Vector2(0f, 0f);
    }

    /// <summary>Something that would be drawn; holds its material.</summary>
    public class Renderer : Component
    {
        // Which renderer a material instance was made for. Kept outside the renderer so that a
        // copied renderer (Instantiate) does not take its original's instance for its own.
        static readonly ConditionalWeakTable<Material, Renderer> instanceOwner = new ConditionalWeakTable<Material, Renderer>();

        Material current;


        /// <summary>The material as set up, possibly shared with other renderers.</summary>
        public Material sharedMaterial
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>
        /// This renderer's own material: the first read replaces the shared one with a copy, so
        /// changes made through it touch only this renderer. Assigning makes the material this
        /// renderer's own.
        /// </summary>
        public Material material
        {
            get
            {
                Renderer owner;
                if (current == null || !instanceOwner.TryGetValue(current, out owner) || !ReferenceEquals(owner, this))
                {
                    current = current != null ? (Material)current.Copy() : new Material();
                    instanceOwner.AddOrUpdate(current, this);
                }
                return current;
            }
            set
            {
                current = value;
                if (value != null)
                    instanceOwner.AddOrUpdate(value, this);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Draws a sprite tinted by a colour.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>Hides the parts of other sprites that lie outside its own sprite.</summary>
    public class SpriteMask : Behaviour
    {
    }

    /// <summary>Counts the particles it is asked to emit; nothing is simulated.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>Read-back: total particles emitted through Emit so far.</summary>
        public int emitted;

        bool emissionEnabled = true;

        public void Emit(int count)
        {
            if (count > 0)
                emitted += count;
        }

        /// <summary>The emission settings; the returned struct reads and writes this system.</summary>
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }
        }
    }

    /// <summary>Plays animation states by name; remembers what it was asked to play.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Read-back: the state of the last Play call (null before any).</summary>
        public string lastState;
        /// <summary>Read-back: the trigger of the last SetTrigger call (null before any).</summary>
        public string lastTrigger;
        /// <summary>Read-back: every state passed to Play, in order.</summary>
        public List<string> played = new List<string>();

        public void Play(string stateName)
        {
            lastState = stateName;
            played.Add(stateName);
        }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }
    }

    /// <summary>
    /// An orthographic view: the camera's position is the screen's centre and orthographicSize is
    /// half the screen's height in world units. Rotation is ignored.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first live, enabled camera on an active object tagged "MainCamera"; null if none.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Live<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        // World units per screen pixel.
        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(
                p.x + (position.x - Screen.width * 0.5f) * k,
                p.y + (position.y - Screen.height * 0.5f) * k,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(
                Screen.width * 0.5f + (position.x - p.x) / k,
                Screen.height * 0.5f + (position.y - p.y) / k,
                position.z - p.z);
        }
    }

    public static class ScreenCapture
    {
        /// <summary>A screen-sized texture; blank, since nothing is drawn.</summary>
        public static Texture2D CaptureScreenshotAsTexture()
        {
            return new Texture2D(Screen.width, Screen.height);
        }
    }
}
