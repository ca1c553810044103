// Stand-in for BestHTTP's HTTPRequest, HTTPResponse and HTTPMethods (outside library): real HTTP through System.Net.Http on a pool thread; the callback runs on the main thread in a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using BestHTTP.Forms;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly List<KeyValuePair<string, string>> l_headers = new List<KeyValuePair<string, string>>();
        HTTPFormBase form;

        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public TimeSpan Timeout { get; set; }
        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
        }

        public void SetHeader(string name, string value)
        {
            l_headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            l_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetForm(HTTPFormBase form)
        {
            this.form = form;
        }

        public HTTPRequest Send()
        {
            HTTPMessagePump.Ensure();
            State = HTTPRequestStates.Queued;
            HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            byte[] body = null;
            string contentType = null;
            if (form != null) {
                body = form.GetData();
                contentType = form.ContentType;
            }
            foreach (KeyValuePair<string, string> h in l_headers) {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { if (contentType == null) contentType = h.Value; continue; }
                msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (body != null) {
                msg.Content = new ByteArrayContent(body);
                if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            // This one timeout covers the whole exchange, connecting included. BestHTTP's Timeout
            // counts only after the connection is made.
            TimeSpan timeout = Timeout;
            System.Threading.Tasks.Task.Run(async () => {
                HTTPResponse resp = null;
                try {
                    State = HTTPRequestStates.Processing;
                    using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(timeout))
                    using (HttpResponseMessage r = await s_client.SendAsync(msg, cts.Token)) {
                        byte[] data = await r.Content.ReadAsByteArrayAsync();
                        resp = new HTTPResponse((int)r.StatusCode, r.ReasonPhrase, data);
                    }
                    State = HTTPRequestStates.Finished;
                } catch (OperationCanceledException e) {
                    Exception = e;
                    State = HTTPRequestStates.TimedOut;
                } catch (Exception e) {
                    Exception = e;
                    // Only Finished, TimedOut and Error are set at the end here. BestHTTP also
                    // reports ConnectionTimedOut when connecting exceeds ConnectTimeout, and
                    // Aborted.
                    State = HTTPRequestStates.Error;
                }
                Response = resp;
                HTTPMessagePump.Post(() => { if (Callback != null) Callback(this, resp); });
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }
        /// <summary>
        /// Only 2xx counts as success in this stub, whereas BestHTTP's IsSuccess also accepts 304.
        /// </summary>
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }
    }

    // The hidden driver: runs finished requests' callbacks on the main thread, in its Update.
    public class HTTPMessagePump : MonoBehaviour
    {
        static HTTPMessagePump s_instance;
        static readonly object s_lock = new object();
        static List<Action> l_queue = new List<Action>();

        internal static void Ensure()
        {
            lock (s_lock) {
                if (s_instance != null) return;
                if ((object)s_instance != null) l_queue.Clear();
                GameObject go = new GameObject("HTTP Update Delegator");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<HTTPMessagePump>();
            }
        }

        internal static void Post(Action a)
        {
            lock (s_lock) l_queue.Add(a);
        }

        void Update()
        {
            List<Action> now;
            lock (s_lock) {
                if (l_queue.Count == 0) return;
                now = l_queue;
                l_queue = new List<Action>();
            }
            foreach (Action a in now) {
                try { a(); } catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
