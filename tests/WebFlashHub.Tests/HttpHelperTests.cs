/*
 * Checks HttpHelper's download, get and post methods against throwaway LocalServer instances, each
 * disposed when its using block ends. InstallerServer serves the fixed Installer bytes at one path
 * and a 404 everywhere else. That lets the tests compare downloads byte for byte, follow the
 * progress callback and exercise failures: cancellation, a missing file and a connection cut off
 * midway.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace WebFlashHub.Tests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// These are 100000 bytes of i*7 wrapped to a byte; for example, i=37 gives 259, which is
        /// stored as 3. The varying pattern makes any dropped or reordered chunk fail the
        /// comparison.
        /// </summary>
        private static readonly byte[] Installer = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();

        private static LocalServer InstallerServer()
        {
            return new LocalServer(c =>
            {
                if (c.Request.Url.AbsolutePath == "/hubflash/PortalHubSetup.msi")
                    LocalServer.Send(c, Installer);
                else
                    LocalServer.Send(c, Encoding.UTF8.GetBytes("not found"), 404);
            });
        }

        [Fact]
        public async Task HttpDownloadAsync_ReturnsEveryByteAndEndsProgressAtTotal()
        {
            using (var server = InstallerServer())
            {
                var progress = new List<long[]>();
                var data = await HttpHelper.HttpDownloadAsync(server.Url + "hubflash/PortalHubSetup.msi",
                    (received, total) => progress.Add(new[] { received, total }), new HttpHelper.DownloadEventObject());

                Assert.Equal(Installer, data);
                // Send sets Content-Length, so the total is known and the final callback must
                // report received and total as both 100000.
                Assert.Equal(new long[] { Installer.Length, Installer.Length }, progress.Last());
            }
        }

        [Fact]
        public async Task HttpDownloadAsync_ReturnsNullWhenCanceledMissingOrCutOff()
        {
            using (var server = InstallerServer())
            {
                var eventObj = new HttpHelper.DownloadEventObject();
                // The download is canceled from inside the first progress callback, and it must
                // then return null rather than partial data.
                var canceled = await HttpHelper.HttpDownloadAsync(server.Url + "hubflash/PortalHubSetup.msi",
                    (received, total) => eventObj.Cancel(), eventObj);
                Assert.Null(canceled);

                Assert.Null(await HttpHelper.HttpDownloadAsync(server.Url + "hubflash/missing.msi"));
            }
            using (var dropping = new LocalServer(c =>
            {
                // The server declares the full length but writes only half before aborting, so the
                // client sees the connection close 50000 bytes short.
                c.Response.ContentLength64 = Installer.Length;
                c.Response.OutputStream.Write(Installer, 0, Installer.Length / 2);
                c.Response.Abort();
            }))
                Assert.Null(await HttpHelper.HttpDownloadAsync(dropping.Url + "hubflash/PortalHubSetup.msi"));
        }

        [Fact]
        public async Task DownloadAsync_ReturnsTheBytesWithProgress()
        {
            using (var server = InstallerServer())
            {
                long lastReceived = 0;
                var data = await HttpHelper.DownloadAsync(server.Url + "hubflash/PortalHubSetup.msi", (received, total) => lastReceived = received);

                Assert.Equal(Installer, data);
                Assert.Equal(Installer.Length, lastReceived);
            }
        }

        [Fact]
        public async Task Get_ReturnsTheBodyOrNullOnError()
        {
            // The server echoes the request path and returns 404 only for /missing, so one server
            // covers both success and error replies for Get and GetAsync.
            using (var server = new LocalServer(c => LocalServer.Send(c, Encoding.UTF8.GetBytes("body of " + c.Request.Url.AbsolutePath),
                c.Request.Url.AbsolutePath == "/missing" ? 404 : 200)))
            {
                Assert.Equal("body of /page", HttpHelper.Get(server.Url + "page"));
                Assert.Equal("body of /page", await HttpHelper.GetAsync(server.Url + "page"));
                Assert.Null(HttpHelper.Get(server.Url + "missing"));
                Assert.Null(await HttpHelper.GetAsync(server.Url + "missing"));
            }
        }

        [Fact]
        public async Task Post_SendsBodyTypeAndMethodAndReturnsTheAnswer()
        {
            using (var server = new LocalServer(c =>
            {
                var body = new StreamReader(c.Request.InputStream).ReadToEnd();
                LocalServer.Send(c, Encoding.UTF8.GetBytes($"{c.Request.HttpMethod} {c.Request.ContentType} {body}"));
            }))
            {
                Assert.Equal("POST application/json {\"a\":1}", HttpHelper.Post(server.Url, "{\"a\":1}", "application/json"));
                // The server decodes the body as UTF-8, so é matches only if PostAsync encodes it
                // the same way. The fourth argument replaces POST as the method.
                Assert.Equal("PUT text/plain héllo", await HttpHelper.PostAsync(server.Url, "héllo", "text/plain", "PUT"));
            }
        }
    }
}
