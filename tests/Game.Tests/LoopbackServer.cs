/*
 * Runs a local HTTP listener for the tests. The constructor picks a free port and starts an accept
 * chain. Each OnContext call records the request's path and body in Requests, answers with the
 * bytes given for that path or with 404, and then queues the next accept. Dispose closes the
 * listener, which ends the chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Game.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 for the tests: answers each path with the bytes given for it
    /// (404 otherwise) and records every request's path and body.
    /// </summary>
    /// <remarks>NewTempFolder gives a fresh empty folder, e.g. for FrameLoop.Reset.</remarks>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> files;

        public LoopbackServer(Dictionary<string, byte[]> files = null)
        {
            this.files = files ?? new Dictionary<string, byte[]>();
            // Binding port 0 lets the system choose a free port; the probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public string Url { get; private set; }

        public static string NewTempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test run gets its own
            // folder name.
            var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public ConcurrentQueue<KeyValuePair<string, string>> Requests { get; } = new ConcurrentQueue<KeyValuePair<string, string>>();

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                // The next accept is started before this request is handled, so further requests
                // are taken while this one is still being answered.
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                // EndGetContext throws once Dispose has closed the listener, and returning here
                // ends the accept chain.
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            // AbsolutePath excludes any query string, so the recorded path and the file lookup
            // match on the path alone.
            var path = context.Request.Url.AbsolutePath;
            Requests.Enqueue(new KeyValuePair<string, string>(path, body));
            byte[] answer;
            if (files.TryGetValue(path, out answer))
            {
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            // Closing the response sends it, whether it holds the file's bytes or the 404 status
            // with no body.
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
