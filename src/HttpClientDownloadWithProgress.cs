/*
 * Downloads one URL into memory with HttpClient, reading the body in chunks so it can report
 * progress and stop early. StartDownload opens the request, DownloadFileFromHttpResponseMessage
 * checks the status and opens the body stream, and ProcessContentStream reads it, raising
 * ProgressChanged after each chunk and DownloadCompleted at the end. Errors at every stage are
 * swallowed, so a failed download ends without DownloadCompleted. Cancel sets a lock-guarded flag
 * that the read loop checks between chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace WebFlashHub
{
    public class HttpClientDownloadWithProgress : IDisposable
    {
        private readonly string _downloadUrl;
        private HttpClient _httpClient;
        /// <summary>
        /// The thread calling Cancel and the read loop both touch this flag, hence the locked
        /// wrapper.
        /// </summary>
        private ThreadObject<bool> _cancelObj = new ThreadObject<bool>();

        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);
        public delegate void DownloadCompletedHandler(bool success, byte[] data);

        public event ProgressChangedHandler ProgressChanged;
        public event DownloadCompletedHandler DownloadCompleted;
        public bool canceled
        {
            get
            {
                return _cancelObj.value;
            }
            private set
            {
                _cancelObj.value = value;
            }
        }

        public void Cancel()
        {
            Console.WriteLine("Http download canceled");
            canceled = true;
        }
        public HttpClientDownloadWithProgress(string downloadUrl)
        {
            _downloadUrl = downloadUrl;
            canceled = false;
        }

        public async Task StartDownload()
        {
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed and progress is visible. The hour-long timeout replaces HttpClient's
                // much shorter default so large files are not cut off.
                _httpClient = new HttpClient { Timeout = TimeSpan.FromHours(1) };
                using (var response = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead))
                    await DownloadFileFromHttpResponseMessage(response);
            }
            catch
            {
            }
        }

        private async Task DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            try
            {
                response.EnsureSuccessStatusCode();

                // This is null when the server sends no Content-Length; progress events then carry
                // no total and no percentage.
                var totalBytes = response.Content.Headers.ContentLength;

                using (var contentStream = await response.Content.ReadAsStreamAsync())
                    await ProcessContentStream(totalBytes, contentStream);
            }
            catch
            {
            }
        }

        private async Task ProcessContentStream(long? totalDownloadSize, Stream contentStream)
        {
            var totalBytesRead = 0L;
            byte[] buffer = new byte[8192];
            var isMoreToRead = true;
            List<byte> downloadData = new List<byte>();
            do
            {
                try
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        // A last progress event at end of stream, so listeners receive the final
                        // byte count.
                        TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }
                
                    for (int i=0;i<bytesRead;i++)
                    {
                        downloadData.Add(buffer[i]);
                    }

                    totalBytesRead += bytesRead;

                    TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                }
                catch
                {
                    return;
                }
            }
            while (isMoreToRead && !canceled);
            Console.WriteLine("DONE");
            // Success is false when the loop ended because of Cancel; the bytes read so far are
            // still passed along.
            DownloadCompleted?.Invoke(canceled == false, downloadData.ToArray());
        }

        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            if (ProgressChanged == null)
                return;
            double? progressPercentage = null;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / totalDownloadSize.Value * 100, 2);

            ProgressChanged(totalDownloadSize, totalBytesRead, progressPercentage);
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
