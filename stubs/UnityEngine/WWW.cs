// Stand-in for the Unity engine's WWW: a real HTTP GET, started when it is made. A coroutine that
// yields it resumes once the answer is in: error (null on success), text and texture.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly System.Threading.Tasks.Task download;
        private byte[] bytes = new byte[0];

        public WWW(string url)
        {
            download = Get(url);
        }

        public bool isDone { get { return download.IsCompleted; } }
        public string error { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>
        /// Sized from a PNG's header; no pixels are decoded, as nothing draws them. Other data gives
        /// the engine's 8 x 8 placeholder.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                return png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
            }
        }

        public void Dispose()
        {
            bytes = new byte[0];
        }

        private async System.Threading.Tasks.Task Get(string url)
        {
            try
            {
                using (var response = await client.GetAsync(url))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        private int BigEndian(int offset)
        {
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }
    }
}
