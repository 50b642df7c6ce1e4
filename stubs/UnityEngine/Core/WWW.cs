// Stand-in for UnityEngine's WWW (the engine is not here): a real request with HttpClient (GET,
// or POST when bytes are given, with the headers given; file:// URLs are read from disk) to the
// address the caller gives. A coroutine yielding it waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A web request and its answer.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly string url;
        private volatile bool done;
        private byte[] data = new byte[0];
        private string failure;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(postData, headers));
        }

        /// <summary>Nothing is cached here: always downloads.</summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url);
        }

        private async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                foreach (var header in headers ?? new Dictionary<string, string>())
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null
                        && !header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await client.SendAsync(request, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
            finally
            {
                done = true;
            }
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return done ? 1 : 0; }
        }

        /// <summary>Null when it succeeded, else what went wrong.</summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? data : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>A texture of the image's size (no pixels); 8x8 when the data is no image, as in Unity.</summary>
        public Texture2D texture
        {
            get
            {
                var image = new Texture2D(8, 8);
                image.LoadImage(bytes);
                return image;
            }
        }

        /// <summary>No bundle data can be read here.</summary>
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>A silent placeholder clip.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, stream);
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
