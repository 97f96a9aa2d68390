/*
 * Hosts a throwaway HTTP server for tests. It picks a free loopback port and serves requests one
 * at a time on a background task until Dispose closes the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace WebFlashHub.Tests
{
    // A loopback HTTP server on a free port: each request is answered by the handler the test gives.
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public LocalServer(Action<HttpListenerContext> handle)
        {
            // Port 0 makes the OS choose a free port, and the probe is stopped so HttpListener can
            // take it over.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once the listener closes, which ends the loop. Handler
                    // errors, such as closing an aborted response, are swallowed so that serving
                    // continues.
                    try { context = listener.GetContext(); } catch { return; }
                    try { handle(context); context.Response.Close(); } catch { }
                }
            });
        }

        public static void Send(HttpListenerContext context, byte[] body, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
