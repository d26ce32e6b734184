// Stand-in for Unity's media types (textures, sprites, materials, shaders, audio, UnityWebRequest, WWW): real RGBA
// pixels, PNG/JPG via StbImageSharp/StbImageWriteSharp, WAV/MP3 lengths via RIFF and NLayer. Nothing drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NLayer;
using StbImageSharp;
using StbImageWriteSharp;
using ReadComp = StbImageSharp.ColorComponents;
using WriteComp = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAFloat = 20 }

    public class Texture : Object
    {
        internal int w, h;
        internal Color[] px = new Color[0];
        public int width => w;
        public int height => h;
        internal void Alloc(int width, int height) { w = width; h = height; px = new Color[w * h]; }
        internal Color Px(int x, int y) => px[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        internal Color Sample(float u, float v)
        {
            float x = Mathf.Clamp01(u) * w - 0.5f, y = Mathf.Clamp01(v) * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(Px(x0, y0), Px(x0 + 1, y0), fx), Color.Lerp(Px(x0, y0 + 1), Px(x0 + 1, y0 + 1), fx), fy);
        }
        internal void CopyFrom(Texture src)
        {
            if (src.w == w && src.h == h) { Array.Copy(src.px, px, px.Length); return; }
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) px[y * w + x] = src.Sample((x + 0.5f) / w, (y + 0.5f) / h);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.Resetting += () => { RenderTexture.active = null; Shader.all.Clear(); };
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The mipChain and linear arguments are ignored: this stub keeps only the one full-size
        /// pixel array, while Unity builds a mip chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) { Alloc(width, height); format = textureFormat; }

        bool Alpha => format != TextureFormat.RGB24;
        Color Fit(Color c) => new Color(Mathf.Clamp01(c.r), Mathf.Clamp01(c.g), Mathf.Clamp01(c.b), Alpha ? Mathf.Clamp01(c.a) : 1);

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge pixel here, while Unity clamps
        /// or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Px(x, y);
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = Fit(color); }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < px.Length; i++) px[i] = Fit(colors[i]);
        }
        public Color GetPixelBilinear(float u, float v) => Sample(u, v);
        /// <summary>
        /// The body is empty because SetPixel and SetPixels already write into the stored array
        /// that GetPixel reads. Unity needs Apply to upload those changes to the GPU.
        /// </summary>
        public void Apply() { }
        public bool Resize(int width, int height) { Alloc(width, height); return true; }

        // Reads from RenderTexture.active, or from the screen (nothing is drawn: the main camera's background colour).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            int sw = rt != null ? rt.w : Screen.width, sh = rt != null ? rt.h : Screen.height;
            Color bg = Color.black;
            if (rt == null && Camera.main != null) bg = Camera.main.backgroundColor;
            int sx = (int)source.x, sy = (int)source.y, rw = (int)source.width, rh = (int)source.height;
            if (sx < 0 || sy < 0 || sx + rw > sw || sy + rh > sh) Debug.LogError("Trying to read pixel out of bounds");
            for (int j = 0; j < rh; j++)
                for (int i = 0; i < rw; i++)
                {
                    int x = sx + i, y = sy + j, tx = destX + i, ty = destY + j;
                    if (x >= 0 && y >= 0 && x < sw && y < sh && tx >= 0 && ty >= 0 && tx < w && ty < h)
                        px[ty * w + tx] = Fit(rt != null ? rt.px[y * sw + x] : bg);
                }
        }

        // Images are stored top row first, Unity's y = 0 is the bottom row.
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ReadComp.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            format = img.SourceComp == ReadComp.RedGreenBlueAlpha || img.SourceComp == ReadComp.GreyAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Alloc(img.Width, img.Height);
            var d = img.Data;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = ((h - 1 - y) * w + x) * 4;
                    px[y * w + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                }
            return true;
        }

        internal byte[] Encode(bool png, int quality)
        {
            int n = png && Alpha ? 4 : 3;
            var d = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = px[(h - 1 - y) * w + x];
                    int i = (y * w + x) * n;
                    d[i] = B(c.r); d[i + 1] = B(c.g); d[i + 2] = B(c.b);
                    if (n == 4) d[i + 3] = B(c.a);
                }
            using var ms = new MemoryStream();
            if (png) new ImageWriter().WritePng(d, w, h, n == 4 ? WriteComp.RedGreenBlueAlpha : WriteComp.RedGreenBlue, ms);
            else new ImageWriter().WriteJpg(d, w, h, WriteComp.RedGreenBlue, ms, quality);
            return ms.ToArray();
        }
        static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Encode(true, 0);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.Encode(false, 75);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; }
        public RenderTexture(int width, int height, int depth) { Alloc(width, height); this.depth = depth; }
        /// <summary>
        /// A new texture is always allocated here, unlike Unity, which hands back a pooled texture
        /// when one matches. ReleaseTemporary only zeroes its pixels and does not return it to a
        /// pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) => temp?.Release();
        public void Release() => Array.Clear(px);
        public void Fill(Color c) => Array.Fill(px, c);
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException($"Could not create sprite ({rect.x:F6}, {rect.y:F6}, {rect.width:F6}, {rect.height:F6}) from a {texture.width}x{texture.height} texture.");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture.name };
        }
    }

    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { if (source != null && dest != null) dest.CopyFrom(source); }
        /// <summary>
        /// The material is ignored, so the destination gets a plain resampled copy of the source.
        /// Unity runs the material's shader during the blit.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();
        /// <summary>
        /// An unknown name gives a new, empty shader that is cached under that name. Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!all.TryGetValue(name, out var s)) all[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.props) props[p.Key] = p.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(string n) => props.TryGetValue(n, out var v) && v is T t ? t : default;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
    }

    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        /// <summary>
        /// The stream flag is ignored and no sample buffer is kept. Only the counts are stored,
        /// which length and AudioSource.isPlaying read.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        internal static AudioClip Decode(byte[] d, AudioType type, string name)
        {
            try
            {
                if (type == AudioType.WAV || d.Length >= 4 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF")
                {
                    if (d.Length < 12 || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return null;
                    int pos = 12, ch = 0, rate = 0, bits = 0, size = -1;
                    while (pos + 8 <= d.Length)
                    {
                        string id = Encoding.ASCII.GetString(d, pos, 4);
                        int len = BitConverter.ToInt32(d, pos + 4);
                        if (id == "fmt ") { ch = BitConverter.ToInt16(d, pos + 10); rate = BitConverter.ToInt32(d, pos + 12); bits = BitConverter.ToInt16(d, pos + 22); }
                        else if (id == "data") { size = Math.Min(len, d.Length - pos - 8); break; }
                        pos += 8 + len + (len & 1);
                    }
                    return ch > 0 && rate > 0 && bits > 0 && size >= 0 ? Create(name, size / (ch * bits / 8), ch, rate, false) : null;
                }
                using var mp = new MpegFile(new MemoryStream(d));
                if (mp.SampleRate <= 0 || mp.Channels <= 0) return null;
                double secs = mp.Duration.TotalSeconds;
                return secs > 0 ? Create(name, (int)Math.Round(secs * mp.SampleRate), mp.Channels, mp.SampleRate, false) : null;
            }
            catch (Exception) { return null; }
        }
    }

    public class AudioBehaviour : Behaviour { }

    // Silent: isPlaying is true for the clip's length (Time.time), forever when looping.
    public sealed class AudioSource : AudioBehaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        float start = -1;

        public bool isPlaying => start >= 0 && clip != null && (loop || Time.time - start < clip.length);
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            start = Time.time;
        }
        public void Stop() => start = -1;
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }

    // Downloads are file reads (file:// or a path); http(s) fails: no network here.
    static class Fetcher
    {
        internal static byte[] Fetch(string url, out string error)
        {
            error = null;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Cannot resolve destination host";
                return null;
            }
            string path = LocalPath(url);
            if (File.Exists(path)) return File.ReadAllBytes(path);
            error = "Cannot connect to destination host (file not found: " + path + ")";
            return null;
        }
        internal static string LocalPath(string url) => url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] data;
        /// <summary>
        /// The download finishes inside the constructor, so isDone is true at once and a yield on
        /// this object never waits. Unity's WWW fetches asynchronously over later frames.
        /// </summary>
        public WWW(string url) { this.url = url; data = Fetcher.Fetch(url, out var e); error = e; }
        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public byte[] bytes => data ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        // As the engine: no data, or data that is no image, gives an 8x8 placeholder, not null.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (data == null || !t.LoadImage(data)) t.Resize(8, 8);
                return t;
            }
        }
        public void Dispose() => data = null;
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string url;
        readonly AudioType type;
        AudioClip clip;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { this.url = url; type = audioType; }
        public AudioClip audioClip
        {
            get
            {
                if (clip == null && data != null)
                {
                    clip = AudioClip.Decode(data, type, Path.GetFileNameWithoutExtension(url));
                    if (clip == null) Debug.LogError("Cannot create FMOD::Sound instance for clip \"" + url + "\" (FMOD error: Unsupported file or audio format. )");
                }
                return clip;
            }
        }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// The fetch runs synchronously before the operation is returned, so the request is already
        /// done when the caller first yields. Unity sends the request asynchronously.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var d = Fetcher.Fetch(url, out var e);
            error = e;
            isNetworkError = d == null;
            responseCode = d == null ? 0 : 200;
            if (downloadHandler != null) downloadHandler.data = d;
            isDone = true;
            return new UnityWebRequestAsyncOperation(this);
        }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; Complete(); }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
