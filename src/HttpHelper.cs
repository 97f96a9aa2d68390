/*
 * Static HTTP helpers that return the body as a string or bytes, or null on any error, so callers
 * test for null instead of catching. Get and GetAsync issue GET requests with gzip/deflate
 * decoding, Post and PostAsync send a UTF-8 body, and HttpDownloadAsync and DownloadAsync fetch
 * binary data with progress callbacks. DownloadEventObject links a caller's cancel request to
 * whichever download is running by raising cancelEvent. The download methods subscribe to that
 * event only while they run.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Threading.Tasks;

namespace WebFlashHub
{
    public class HttpHelper
    {
        /// <summary>
        /// Reusable cancel signal. Cancel raises cancelEvent to stop the current download and sets
        /// canceled; Reset clears only the flag and leaves subscribers attached.
        /// </summary>
        public class DownloadEventObject
        {
            public bool canceled { get; private set; }
            public event Action cancelEvent;

            public DownloadEventObject()
            {
                Reset();
            }

            public void Reset()
            {
                canceled = false;
            }

            public void Cancel()
            {
                // Handlers run before the flag is set, so code reacting to the event still reads
                // canceled as false.
                cancelEvent?.Invoke();
                canceled = true;
            }
        }

        public static string Get(string uri)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            try
            {
                // HttpWebRequest throws WebException for error status codes, so a 404 or 500 also
                // ends in the catch and returns null.
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (Stream stream = webResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asynchronous form of Get with the same null-on-error contract; the body is read to the
        /// end before returning.
        /// </summary>
        public static async Task<string> GetAsync(string uri)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            try
            {
                using (HttpWebResponse webResponse = (HttpWebResponse)await webRequest.GetResponseAsync())
                {
                    using (Stream stream = webResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return await reader.ReadToEndAsync();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the whole body only if the download reached the end without cancellation;
        /// failure, cancellation or an exception gives null. Progress arrives as (downloaded,
        /// total), with total 0 when the server sends no length.
        /// </summary>
        public static async Task<byte[]> HttpDownloadAsync(string uri, Action<long, long> downloadProgressCallback = null, DownloadEventObject eventObj = null)
        {
            try
            {
                using (HttpClientDownloadWithProgress httpClient = new HttpClientDownloadWithProgress(uri))
                {
                    byte[] downloadData = null;
                    HttpClientDownloadWithProgress.ProgressChangedHandler downloadProgressAction =
                        (total, downloaded, percent)=>
                        {
                            long downTotal = total.HasValue ? total.Value : 0;
                            downloadProgressCallback?.Invoke(downloaded, downTotal);
                        };

                    // DownloadCompleted is raised inside the awaited chain of StartDownload before
                    // it finishes, so downloadData is already set when it is returned below.
                    HttpClientDownloadWithProgress.DownloadCompletedHandler downloadedAction = (success, data) =>
                    {
                        if (success)
                        {
                            downloadData = data;
                        }
                    };

                    httpClient.ProgressChanged += downloadProgressAction;
                    httpClient.DownloadCompleted += downloadedAction;
                    // Subscribing only for the length of this call keeps a later Cancel on the
                    // same DownloadEventObject from reaching a disposed client.
                    Action cancelAction = () =>
                    {
                        httpClient.Cancel();
                    };
                    if (eventObj != null)
                    {
                        eventObj.cancelEvent += cancelAction;
                    }
                    await httpClient.StartDownload();
                    httpClient.ProgressChanged -= downloadProgressAction;
                    httpClient.DownloadCompleted -= downloadedAction;
                    if (eventObj != null)
                    {
                        eventObj.cancelEvent -= cancelAction;
                    }
                    return downloadData;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Same contract as HttpDownloadAsync, but built on WebClient. A cancel makes
        /// DownloadDataTaskAsync throw, and the catch turns that into null. WebClient reports -1 as
        /// the total when the length is unknown, and that value reaches the callback unchanged.
        /// </summary>
        public static async Task<byte[]> DownloadAsync(string uri, Action<long, long> downloadProgressCallback = null, DownloadEventObject eventObj = null)
        {
            Action cancelAction = null;
            try
            {
                using (System.Net.WebClient webClient = new System.Net.WebClient())
                {
                    Uri _uri = new Uri(uri);
                    System.Net.DownloadProgressChangedEventHandler downloadProgressAction = (s, e)=>
                    {
                        downloadProgressCallback?.Invoke(e.BytesReceived, e.TotalBytesToReceive);
                    };
                    webClient.DownloadProgressChanged += downloadProgressAction;
                    if (eventObj != null)
                    {
                        cancelAction = () =>
                        {
                                webClient.CancelAsync();
                        };
                        eventObj.cancelEvent += cancelAction;
                    }

                    byte[] readyData = await webClient.DownloadDataTaskAsync(_uri);
                    webClient.DownloadProgressChanged -= downloadProgressAction;
                    return readyData;
                }
            }
            catch
            {
            }
            finally
            {
                // The finally removes the cancel handler on every path, including exceptions. If
                // cancelAction was never assigned it is null, and removing null leaves the event
                // unchanged.
                if (eventObj != null)
                {
                    eventObj.cancelEvent -= cancelAction;
                }
            }
            return null;
        }

        /// <summary>
        /// Sends data as UTF-8 with the given content type and verb, then returns the response
        /// body, or null on any error. ContentLength is the byte count, not the character count, so
        /// non-ASCII text is sized correctly.
        /// </summary>
        public static string Post(string uri, string data, string contentType, string method = "POST")
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            request.ContentLength = dataBytes.Length;
            request.ContentType = contentType;
            request.Method = method;

            try
            {
                using (Stream requestBody = request.GetRequestStream())
                {
                    requestBody.Write(dataBytes, 0, dataBytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asynchronous version of Post with the same null-on-error contract; obtaining the request
        /// stream is still a blocking call.
        /// </summary>
        public static async Task<string> PostAsync(string uri, string data, string contentType, string method = "POST")
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            request.ContentLength = dataBytes.Length;
            request.ContentType = contentType;
            request.Method = method;

            try
            {
                using (Stream requestBody = request.GetRequestStream())
                {
                    await requestBody.WriteAsync(dataBytes, 0, dataBytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            return await reader.ReadToEndAsync();
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
