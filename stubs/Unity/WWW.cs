// Stand-in for the Unity engine (UnityEngine): the WWW download class. Reads file: addresses from disk
// (a relative path is taken from the program's folder) and http:/https: addresses with HttpClient,
// at once and synchronously, so the request is already done when the caller yields it.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly byte[] data = new byte[0];
        readonly string failure;

        public WWW(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    failure = "Empty URL";
                else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    string path = FilePath(url);
                    if (File.Exists(path))
                        data = File.ReadAllBytes(path);
                    else
                        failure = "Couldn't open file " + path;
                }
                else if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase)
                      || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
                {
                    using (HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult())
                    {
                        if (response.IsSuccessStatusCode)
                            data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        else
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                    failure = "Unsupported URL: " + url;
            }
            catch (Exception e)
            {
                data = new byte[0];
                failure = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : e.Message;
            }
        }

        // file:///abs/path, file://host/abs/path, file:/abs/path, or file:relative/path (from the program's folder).
        static string FilePath(string url)
        {
            string rest = url.Substring("file:".Length);
            if (rest.StartsWith("//"))
            {
                rest = rest.Substring(2);
                int slash = rest.IndexOf('/');
                rest = slash >= 0 ? rest.Substring(slash) : "";
            }
            rest = Uri.UnescapeDataString(rest);
            // "/C:/dir" on Windows: drop the slash before the drive letter.
            if (rest.Length >= 3 && rest[0] == '/' && char.IsLetter(rest[1]) && rest[2] == ':')
                rest = rest.Substring(1);
            if (!Path.IsPathRooted(rest))
                rest = Path.Combine(AppContext.BaseDirectory, rest);
            return Path.GetFullPath(rest);
        }

        /// <summary>The downloaded bytes as UTF-8 text (a leading byte-order mark is skipped).</summary>
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error { get { return failure; } }

        /// <summary>A new texture decoded from the bytes; an 8x8 blank one if they are not an image.</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                if (!t.LoadImage(data))
                    return new Texture2D(8, 8);
                return t;
            }
        }

        public bool isDone { get { return true; } }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { }
    }
}
