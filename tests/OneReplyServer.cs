/*
 * Runs a one-shot HTTP listener on loopback for tests: construction starts listening and a
 * background task that waits for one request, sends the reply and completes Received with the
 * UTF-8 body.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UploadFile.Tests
{
    /// <summary>
    /// Answers one request on 127.0.0.1 with the given status and reply, and keeps the body it received.
    /// </summary>
    public sealed class OneReplyServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Set before the constructor body runs, so the prefix added there is already a free port
        /// ending in a slash.
        /// </summary>
        public readonly string Url = FreeUrl();
        public readonly Task<string> Received;

        public OneReplyServer(string reply, int status = 200)
        {
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Received = Task.Run(async () =>
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // The status has to be set before writing, since headers go out with the first
                // output bytes.
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                context.Response.Close();
                return body;
            });
        }

        /// <summary>
        /// An address on a free port where nothing listens.
        /// </summary>
        public static string FreeUrl()
        {
            // Port 0 makes the system choose an unused port; stopping releases it for
            // HttpListener.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
