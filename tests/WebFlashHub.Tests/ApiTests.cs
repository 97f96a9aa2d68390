/*
 * Runs API.GetAppUpdateVersion against a loopback server. The static constructor reroutes
 * WebRequest.Create calls for URL.DOMAIN to that server. Each test stores the reply body it wants
 * in the shared answer field before calling.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace WebFlashHub.Tests
{
    public class ApiTests
    {
        private static string answer;
        /// <summary>
        /// Only /checkupdate.json gets answer as its body; any other path gets an empty 200 reply.
        /// </summary>
        private static readonly LocalServer server = new LocalServer(c => LocalServer.Send(c,
            Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath == "/checkupdate.json" ? answer : "")));

        // Sends the requests for the update server's address to the loopback server.
        private class ToLocalServer : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateDefault(new Uri(server.Url + uri.PathAndQuery.TrimStart('/')));
            }
        }

        static ApiTests()
        {
            WebRequest.RegisterPrefix(URL.DOMAIN, new ToLocalServer());
        }

        [Fact]
        public async Task GetAppUpdateVersion_ReadsVersionAndLink()
        {
            answer = "{\"version\":\"1.2.3\",\"link_update\":\"http://host/setup.exe\"}";

            var update = await API.GetAppUpdateVersion();

            Assert.Equal("1.2.3", update.version);
            Assert.Equal("http://host/setup.exe", update.link_update);
        }

        [Theory]
        [InlineData("<html>not json</html>")]
        [InlineData("{\"version\":\"1.2.3\"}")]
        public async Task GetAppUpdateVersion_IsNullForABadAnswer(string badAnswer)
        {
            answer = badAnswer;

            Assert.Null(await API.GetAppUpdateVersion());
        }
    }
}
