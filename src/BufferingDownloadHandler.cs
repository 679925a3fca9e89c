using System.IO;
using UnityEngine.Networking;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Keeps the downloaded bytes and counts them against the size the server announced, for the download progress.
    /// </summary>
    public class BufferingDownloadHandler : DownloadHandlerScript
    {
        private readonly MemoryStream _data = new MemoryStream();

        public int FileSize { get; private set; }
        public int TotalDownloadedBytes { get; private set; }

        protected override void ReceiveContentLength(int contentLength)
        {
            FileSize = contentLength;
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            if (data == null || dataLength < 1)
            {
                return false;
            }
            _data.Write(data, 0, dataLength);
            TotalDownloadedBytes += dataLength;
            return true;
        }

        protected override byte[] GetData()
        {
            return _data.ToArray();
        }
    }
}
