// Stands in for the program vendor's own server (login, licence, balance, billing, records, sync,
// web service). It holds no user and no key and refuses every request in the envelope the callers
// read: {"d":"{\"rcode\":\"Refused\",\"msg\":\"...\"}"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace VendorServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            JsonSerializerOptions opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            Dictionary<string, string> inner = new Dictionary<string, string> { { "rcode", "Refused" }, { "msg", "替身服务器：拒绝" } };
            Dictionary<string, string> envelope = new Dictionary<string, string> { { "d", JsonSerializer.Serialize(inner, opt) } };
            byte[] reply = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(envelope, opt));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("VendorServer (stand-in, refuses everything) listening on " + prefix);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath);
                    ctx.Request.InputStream.CopyTo(Stream.Null);
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.ContentLength64 = reply.Length;
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
        }
    }
}
