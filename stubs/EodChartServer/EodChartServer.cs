// Stand-in for the end-of-day chart server: an HTTP server on 127.0.0.1 that reads the chart's
// JSON request (sym, from, to, Unix seconds) and answers that symbol's daily bars between from
// and to, newest first, as a JSON array of text fields, from a small data file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EodChart
{
    public class EodChartServer
    {
        readonly string[][] bars;
        readonly TcpListener listener;

        /// <summary>
        /// The data file has a header line, then sym,ssboe,open,high,low,close,volume lines.
        /// Port 0 takes a free port.
        /// </summary>
        public EodChartServer(string dataFile, int port)
        {
            bars = File.ReadAllLines(dataFile).Skip(1).Where(line => line.Length > 0).Select(line => line.Split(',')).ToArray();
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Stop() { listener.Stop(); }

        /// <summary>
        /// The daily bars of the request's symbol with from &lt;= ssboe &lt;= to, newest first; an
        /// empty or missing from means from the first bar.
        /// </summary>
        public string Answer(string requestJson)
        {
            JObject request = JObject.Parse(requestJson);
            string sym = (string)request["sym"];
            long from = string.IsNullOrEmpty((string)request["from"]) ? long.MinValue : long.Parse((string)request["from"]);
            long to = long.Parse((string)request["to"]);
            var answer = bars.Where(f => f[0] == sym && long.Parse(f[1]) >= from && long.Parse(f[1]) <= to)
                .OrderByDescending(f => long.Parse(f[1]))
                .Select(f => new { ssboe = f[1], into = f[2], inth = f[3], intl = f[4], intc = f[5], intv = f[6] });
            return JsonConvert.SerializeObject(answer);
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.UTF8);
                int length = 0;
                string line = reader.ReadLine();
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(line.Substring("Content-Length:".Length).Trim());
                    else if (line.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                }
                var body = new char[length];
                reader.ReadBlock(body, 0, length);
                string status = "200 OK", reply;
                try { reply = Answer(new string(body)); }
                catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is ArgumentNullException)
                {
                    status = "400 Bad Request";
                    reply = "[]";
                }
                Write(stream, "HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nContent-Length: " + Encoding.UTF8.GetByteCount(reply) + "\r\nConnection: close\r\n\r\n" + reply);
            }
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
