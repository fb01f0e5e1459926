// Stands in for the Baidu translation web API used by the program's translator calls: takes q,
// from, to (appid, salt, sign are accepted and ignored) by GET query or POST form and answers
// each line of q unchanged in {"from","to","trans_result":[{"src","dst"}]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace Translator
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8091/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Translator (stand-in, echoes the text) listening on " + prefix);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath);
                    Dictionary<string, string> p = new Dictionary<string, string>();
                    string raw = ctx.Request.RawUrl ?? "";
                    int qi = raw.IndexOf('?');
                    if (qi >= 0) ParseForm(raw.Substring(qi + 1), p);
                    using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        ParseForm(sr.ReadToEnd(), p);
                    }

                    string q = p.ContainsKey("q") ? p["q"] : "";
                    List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
                    // The real service refuses a request whose sign does not match; here any appid
                    // and sign are answered.
                    if (q != "")
                    {
                        foreach (string line in q.Replace("\r\n", "\n").Split('\n'))
                        {
                            result.Add(new Dictionary<string, string> { { "src", line }, { "dst", line } });
                        }
                    }
                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    answer["from"] = p.ContainsKey("from") ? p["from"] : "";
                    answer["to"] = p.ContainsKey("to") ? p["to"] : "";
                    answer["trans_result"] = result;

                    byte[] reply = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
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

        // Reads "a=1&b=2" (URL-encoded, '+' for space) into _param; later values win.
        private static void ParseForm(string _text, Dictionary<string, string> _param)
        {
            foreach (string pair in _text.Split('&'))
            {
                if (pair == "") continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                _param[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
        }
    }
}
