// Stand-in for the DirektInfo search service (bedrift.telefonkatalogen.no/tk/search.php), used by
// the tests and the example as an HTTP proxy: it answers each search from the entries in register.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DirektInfo
{
    public static class Program
    {
        /// <summary>
        /// Answer searches on the port given as first argument (default 8080) until stopped
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Begin answering DirektInfo searches, on any host name
        /// </summary>
        /// <param name="port">Port to listen on</param>
        public static void Start(int port)
        {
            XElement register = XElement.Load(Path.Combine(AppContext.BaseDirectory, "register.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    Answer(listener.GetContext(), register);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Answer the hits in which every term of qry occurs in a field, from 'from' to 'to', 1-based
        /// </summary>
        private static void Answer(HttpListenerContext context, XElement register)
        {
            string[] terms = Fold(context.Request.QueryString["qry"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int from = int.Parse(context.Request.QueryString["from"] ?? "1");
            int to = int.Parse(context.Request.QueryString["to"] ?? "50");
            XElement[] hits = register.Elements().Where(hit => terms.Length > 0 && terms.All(term =>
                hit.Descendants().Any(field => !field.HasElements && Fold(field.Value).Contains(term)))).ToArray();
            XElement answer = new XElement("result", new XElement("count", hits.Length),
                new XElement("hits", hits.Skip(from - 1).Take(to - from + 1)));
            context.Response.ContentType = "text/xml";
            context.Response.Close(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>" + answer), false);
        }

        /// <summary>
        /// Lower-case and fold æ, ø and å as the library folds its query
        /// </summary>
        private static string Fold(string text)
        {
            return text.ToLower().Replace('æ', 'a').Replace('ø', 'o').Replace('å', 'a');
        }
    }
}
