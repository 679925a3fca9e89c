// Stand-in for Unity's engine: UnityEngine.Networking (UnityWebRequest and its download handlers) over real HTTP.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        WebFetch m_Fetch;
        WebResult m_Result;
        DownloadHandler m_Download;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }

        /// <summary>Starts the transfer (once); the operation is done when the answer or the error is in.</summary>
        public AsyncOperation Send()
        {
            // Here each call gives a new operation on the one transfer, while Unity throws an
            // InvalidOperationException when a request that was already sent is sent again.
            if (m_Fetch == null) m_Fetch = WebFetch.Start(url, method);
            var op = new UnityWebRequestAsyncOperation();
            m_Fetch.WhenDone(op.Finish);
            return op;
        }

        // The answer is handed to the download handler on the game's thread, when the game first looks at it.
        WebResult Poll()
        {
            if (m_Result == null && m_Fetch != null && m_Fetch.IsCompleted)
            {
                m_Result = m_Fetch.Result;
                // Unity feeds a handler chunks as they arrive, but here the whole body goes to it
                // in one Deliver after the transfer ends, once isDone, isError, error or
                // downloadHandler is next read.
                if (m_Result.error == null && m_Download != null) m_Download.Deliver(m_Result.data);
            }
            return m_Result;
        }

        public DownloadHandler downloadHandler { get { Poll(); return m_Download; } set { m_Download = value; } }
        public bool isDone { get { return Poll() != null; } }
        /// <summary>A transfer error (offline, refused, timeout); an HTTP error status is not one.</summary>
        public bool isError { get { WebResult r = Poll(); return r != null && r.error != null; } }
        public string error { get { WebResult r = Poll(); return r == null ? null : r.error; } }

        public void Dispose() { if (m_Download != null) m_Download.Dispose(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
        internal void Finish() { SetDone(); }
    }

    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData() { return null; }
        protected virtual string GetText()
        {
            byte[] b = GetData();
            if (b == null) return null;
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual void CompleteContent() { }

        internal virtual byte[] ChunkBuffer { get { return null; } }

        // Unity's order: the length, the data (in chunks of a preallocated buffer, if the handler has one), the end.
        internal void Deliver(byte[] body)
        {
            // The body's length is passed even when the server sent no Content-Length header,
            // whereas Unity's call depends on that header.
            ReceiveContentLength(body.Length);
            byte[] buffer = ChunkBuffer;
            if (buffer == null || buffer.Length == 0) { if (body.Length > 0) ReceiveData(body, body.Length); }
            else
                for (int off = 0; off < body.Length;)
                {
                    int n = Math.Min(buffer.Length, body.Length - off);
                    Buffer.BlockCopy(body, off, buffer, 0, n);
                    off += n;
                    if (!ReceiveData(buffer, n)) break;
                }
            CompleteContent();
            isDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Data = new MemoryStream();
        protected override bool ReceiveData(byte[] data, int dataLength) { m_Data.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { return m_Data.ToArray(); }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly MemoryStream m_Data = new MemoryStream();
        Texture2D m_Texture;
        protected override bool ReceiveData(byte[] data, int dataLength) { m_Data.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { return m_Data.ToArray(); }

        /// <summary>The downloaded PNG/JPEG; null until done or when the bytes are no image.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && isDone)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(GetData())) m_Texture = t;
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var h = www.downloadHandler as DownloadHandlerTexture;
            if (h == null) throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture");
            return h.texture;
        }
    }

    /// <summary>Base for the game's own handlers: they override ReceiveData / ReceiveContentLength / CompleteContent ...</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        readonly byte[] m_Buffer;
        public DownloadHandlerScript() { }
        public DownloadHandlerScript(byte[] preallocatedBuffer) { m_Buffer = preallocatedBuffer; }
        internal override byte[] ChunkBuffer { get { return m_Buffer; } }
    }
}
