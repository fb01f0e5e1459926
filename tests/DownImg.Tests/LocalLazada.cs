/*
 * Stands in for the Lazada REST host on a free loopback port. The constructor starts the listener,
 * starts the serving loop on a pool thread, and points the static AppConfigConst.GetAPIUrl and
 * LazadaAPI keys at this host. Each request overwrites the Last* fields and is answered with the
 * current Answer. Dispose stops the listener, which ends the loop.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DownImg.Tests
{
    // A listener on 127.0.0.1 that plays the Lazada REST host for one test: it keeps the last request
    // and answers every call with the given JSON.
    public sealed class LocalLazada : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string BaseUrl;
        public string Answer = "{\"code\":\"0\"}";
        public string LastPath, LastMethod, LastBody;
        public NameValueCollection LastQuery;

        public LocalLazada()
        {
            // Binding port 0 lets the OS pick a free port; the probe is stopped at once so
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/rest";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
            // These are statics shared by every test, which is why parallel test runs are turned
            // off.
            AppConfigConst.GetAPIUrl = BaseUrl;
            LazadaAPI.AppKey = "100200";
            LazadaAPI.AppSecret = "testsecret";
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                // GetContext throws once Dispose stops the listener, and the catch ends the loop.
                try { c = listener.GetContext(); } catch { return; }
                LastMethod = c.Request.HttpMethod;
                LastPath = c.Request.Url.AbsolutePath;
                LastQuery = c.Request.QueryString;
                // The body is read in full before answering, so LastBody is complete by the time
                // the caller gets its response.
                LastBody = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] b = Encoding.UTF8.GetBytes(Answer);
                c.Response.ContentType = "application/json";
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
