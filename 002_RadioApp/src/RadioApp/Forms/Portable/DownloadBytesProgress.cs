/*
 * Carries one download progress report: bytes received against total bytes, an error, or a
 * cancellation, each set by its own constructor while the other properties keep their defaults.
 */
using System;

namespace RadioApp.Forms.Portable
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
        {
            Filename = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public DownloadBytesProgress(Exception ex)
        {
            Error = ex;
        }

        public DownloadBytesProgress(bool canceled)
        {
            this.IsCanceled = true;
        }

        public int TotalBytes { get; private set; }
        public int BytesReceived { get; private set; }
        /// <summary>
        /// A fraction rather than a percentage: 512 of 1024 bytes gives 0.5. With TotalBytes at 0
        /// the float division gives NaN or infinity.
        /// </summary>
        public float PercentComplete { get { return (float)BytesReceived / (float)TotalBytes; } }
        public string Filename { get; private set; }

        public bool IsFinished
        {
            // A zero-byte count never counts as finished, so error and cancel reports, which leave
            // both counts at 0, are never finished.
            get { return BytesReceived != 0 && BytesReceived == TotalBytes; }
        }

        public Exception Error { get; set; }

        public bool IsCanceled { get; set; }
    }
}
