// Small working replacement of the app's sync server, which can't be had here. It holds the users
// and employments of the JSON file it is started with, answers the protocol's uploads and downloads
// for real and keeps what they change in memory, and writes each uploaded record to the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace SyncServer
{
    public class SyncServer
    {
        // The order of the '#'-separated fields of a downloaded employment.
        static readonly string[] Fields = { "shortName", "longName", "department", "country", "zip", "city", "street", "note", "day", "from", "to", "pause", "phone", "job", "confirmedAt", "refusedAt", "customerInfo" };

        public class Data
        {
            public List<Dictionary<string, string>> users { get; set; }
            public List<Dictionary<string, string>> employments { get; set; }
        }

        readonly Data data;
        readonly HashSet<string> candidacies = new HashSet<string>();
        readonly HttpListener listener = new HttpListener();

        public SyncServer(string dataFile, int port)
        {
            data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                    Answer(await listener.GetContextAsync());
            });
        }

        static void Main(string[] args)
        {
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            new SyncServer(args[0], port).Start();
            Console.WriteLine("Sync server on http://127.0.0.1:" + port + "/ (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }

        void Answer(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Dictionary<string, string> form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""));
            string mode = form.GetValueOrDefault("mode"), module = form.GetValueOrDefault("module");
            string answer = null;
            lock (data)
            {
                Dictionary<string, string> user = Authenticate(context.Request.Headers["Authorization"]);
                if (user == null)
                    context.Response.StatusCode = 401;
                else if (mode == "upload" && (module == "planbcandidacy" || module == "planbemployment"))
                    answer = Upload(user, Decode(form["data"]));
                else if (mode == "download" && module == "planbcandidacy")
                    answer = Download(user, Decode(form["space"]), form["querydate"]);
                else
                    context.Response.StatusCode = 400;
            }
            if (answer != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        Dictionary<string, string> Authenticate(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
                return null;
            string[] pair = Decode(header.Substring(6)).Split(new[] { ':' }, 2);
            return data.users.FirstOrDefault(u => pair.Length == 2 && u["email"] == pair[0] && u["password"] == pair[1]);
        }

        // Records are "id|MODE|timestamp||"; each is answered "id|OK", or "id|ERROR" when the id is
        // no employment of the user's space or the mode is unknown.
        string Upload(Dictionary<string, string> user, string records)
        {
            StringBuilder answer = new StringBuilder();
            foreach (string record in records.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = record.Split('|');
                Dictionary<string, string> employment = data.employments.FirstOrDefault(e => e["id"] == fields[0] && e["space"] == user["space"]);
                bool ok = employment != null;
                if (ok && fields[1] == "CHANGE")
                    candidacies.Add(user["email"] + "|" + fields[0]);
                else if (ok && fields[1] == "DELETE")
                    candidacies.Remove(user["email"] + "|" + fields[0]);
                else if (ok && (fields[1] == "CONFIRM" || fields[1] == "REFUSE"))
                {
                    employment["confirmedAt"] = fields[1] == "CONFIRM" ? fields[2] : "";
                    employment["refusedAt"] = fields[1] == "REFUSE" ? fields[2] : "";
                    employment["lastChange"] = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                }
                else
                    ok = false;
                Console.WriteLine(user["email"] + ": " + record + (ok ? " OK" : " ERROR"));
                answer.Append(fields[0] + "|" + (ok ? "OK" : "ERROR") + "\r\n");
            }
            return answer.ToString();
        }

        // One record for each employment of the space from the query day on.
        string Download(Dictionary<string, string> user, string space, string queryDate)
        {
            StringBuilder answer = new StringBuilder();
            foreach (Dictionary<string, string> e in data.employments.Where(e => e["space"] == space && space == user["space"] && string.CompareOrdinal(e["day"], queryDate) >= 0))
                answer.Append(e["id"] + "|OK|" + e["lastChange"] + "|" + string.Join("#", Fields.Select(f => Convert.ToBase64String(Encoding.UTF8.GetBytes(e.GetValueOrDefault(f, ""))))) + "\r\n");
            return answer.ToString();
        }

        static string Decode(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
