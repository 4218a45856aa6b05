// Stand-in for the servers the game talks to: the leaderboard (www.rankserver.example) and the cross-promotion ads (ads.example), answering as the proxy named in http_proxy/https_proxy.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

var port = int.Parse(Environment.GetEnvironmentVariable("SERVERS_PORT") ?? "18080");
var dir = AppContext.BaseDirectory;
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(dir, "server.crt"), Path.Combine(dir, "server.key"));
var boards = new Dictionary<string, Dictionary<string, Entry>>();   // board key -> uuid -> entry
var byId = new Dictionary<string, Entry>();
int nextId = 0;
long clock = 0;
var gate = new object();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.Error.WriteLine("servers: listening on 127.0.0.1:" + port);
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

// Each connection carries one request: Serve answers it and disposes the client, and Reply sends
// Connection: close, whereas HTTP/1.1 keeps a connection open for further requests by default.
async Task Serve(TcpClient client)
{
    using (client)
    {
        try
        {
            Stream stream = client.GetStream();
            var req = await ReadRequest(stream);
            if (req == null)
                return;
            if (req.Method == "CONNECT")
            {
                var host = req.Target.Split(':')[0];
                Console.Error.WriteLine("servers: CONNECT " + req.Target);
                // Unlike a general HTTP proxy, which tunnels to any host, this one accepts CONNECT
                // only for ads.example and answers 502 for any other host, so the leaderboard is
                // reached only through plain proxy requests whose target is an absolute URL.
                if (host != "ads.example")
                {
                    await Reply(stream, 502, "text/plain", Encoding.UTF8.GetBytes("unknown host"));
                    return;
                }
                // A real proxy would open a connection to the named host and relay bytes both
                // ways; here the TLS session ends in this process with the local server.crt, so
                // the client must trust that certificate, and the request inside is answered
                // locally.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                var ssl = new SslStream(stream);
                await ssl.AuthenticateAsServerAsync(cert);
                stream = ssl;
                req = await ReadRequest(stream);
                if (req == null)
                    return;
                req.Target = "https://" + host + req.Target;
            }
            Console.Error.WriteLine("servers: " + req.Method + " " + req.Target);
            var uri = new Uri(req.Target);
            var q = Params(uri.Query.TrimStart('?'), new Dictionary<string, string>());
            if (req.Headers.TryGetValue("content-type", out var type) && type.StartsWith("application/x-www-form-urlencoded"))
                Params(Encoding.UTF8.GetString(req.Body), q);
            var parts = uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            if (parts.Count > 0 && parts[0] == "index.php")
                parts.RemoveAt(0);

            if (uri.Host == "www.rankserver.example" && parts.Count == 3 && parts[0] == "rank")
                await Reply(stream, 200, "application/json", Encoding.UTF8.GetBytes(Rank(parts[1], parts[2], q)));
            else if (uri.Host == "ads.example" && parts.Count >= 2 && parts[0] == "cloud" && parts[1] == "atlas")
                await Reply(stream, 200, "application/json", File.ReadAllBytes(Path.Combine(dir, "atlas.json")));
            else if (uri.Host == "ads.example" && parts.Count == 2 && parts[0] == "ads" && File.Exists(Path.Combine(dir, "ads", parts[1])))
                await Reply(stream, 200, "image/png", File.ReadAllBytes(Path.Combine(dir, "ads", parts[1])));
            else
                await Reply(stream, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("servers: " + e.Message);
        }
    }
}

string Rank(string action, string key, Dictionary<string, string> q)
{
    lock (gate)
    {
        try
        {
            if (action == "extra")
            {
                // key is the entry id that rank/data handed out
                if (byId.TryGetValue(key, out var owner) && owner.Extra != null)
                    return Answer(1, owner.Extra);
                return Answer(0, "no extra");
            }
            if (!boards.TryGetValue(key, out var board))
                boards[key] = board = new Dictionary<string, Entry>();
            bool level = key.StartsWith("A_5_KL_Level_");
            q.TryGetValue("uuid", out var uuid);
            Entry e;
            switch (action)
            {
                case "upload":
                    int score = int.Parse(q["score"]);
                    if (q["c"] != Check(score).ToString())
                        return Answer(0, "check failed");
                    bool force = q.GetValueOrDefault("force") == "1";
                    if (!board.TryGetValue(uuid, out e))
                    {
                        board[uuid] = e = new Entry { Id = (++nextId).ToString(), Uuid = uuid };
                        byId[e.Id] = e;
                        force = true;
                    }
                    e.Name = q["name"];
                    if (force || (level ? score < e.Score : score > e.Score))
                    {
                        e.Score = score;
                        e.Extra = q.GetValueOrDefault("extra");
                        e.Time = ++clock;
                    }
                    return Answer(1, "ok");
                case "change":
                    if (uuid == null || !board.TryGetValue(uuid, out e))
                        return Answer(0, "no such user");
                    e.Name = q["name"];
                    return Answer(1, "ok");
                case "data":
                    var list = (level ? board.Values.OrderBy(x => x.Score) : board.Values.OrderByDescending(x => x.Score))
                        .ThenBy(x => x.Time).ToList();
                    int from = q.TryGetValue("from", out var f) ? int.Parse(f) : 1;
                    int to = q.TryGetValue("to", out var t) ? int.Parse(t) : list.Count;
                    var items = list.Skip(from - 1).Take(Math.Max(0, to - from + 1)).Select(x => new
                    {
                        name = x.Name, uuid = x.Uuid, score = x.Score.ToString(), id = x.Id, hasExtra = x.Extra == null ? 0 : 1
                    });
                    int mine = list.FindIndex(x => x.Uuid == uuid);
                    var user = new
                    {
                        rank = mine + 1, name = mine < 0 ? "" : list[mine].Name, score = mine < 0 ? "0" : list[mine].Score.ToString()
                    };
                    return Answer(1, new
                    {
                        info = new { key, order = level ? "asc" : "desc" }, phase = 0, length = list.Count, data = items, user
                    });
            }
            return Answer(0, "unknown action " + action);
        }
        catch (Exception ex)
        {
            return Answer(0, ex.Message);
        }
    }
}

// CloudSocial.GenerateCheck, with Unity's Mathf.Sin/Abs as (float)Math.Sin and Math.Abs
static int Check(int score) => (int)Math.Abs(199f * (float)Math.Sin((float)score) + score / 199);

static string Answer(int state, object msg) => JsonSerializer.Serialize(new { state, msg }, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

static Dictionary<string, string> Params(string s, Dictionary<string, string> into)
{
    foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
    {
        int i = pair.IndexOf('=');
        string name = i < 0 ? pair : pair.Substring(0, i), value = i < 0 ? "" : pair.Substring(i + 1);
        into[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
    }
    return into;
}

static async Task<Request> ReadRequest(Stream s)
{
    var head = new List<byte>();
    var one = new byte[1];
    while (head.Count < 4 || !(head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
    {
        if (await s.ReadAsync(one) == 0)
            return null;
        head.Add(one[0]);
    }
    var lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
    var first = lines[0].Split(' ');
    var req = new Request { Method = first[0], Target = first[1] };
    foreach (var line in lines.Skip(1).Where(l => l.Contains(':')))
        req.Headers[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
    // Only a Content-Length body is read; a chunked request body, which HTTP/1.1 allows, is not
    // decoded, so its form fields never reach the parameters.
    req.Body = new byte[req.Headers.TryGetValue("content-length", out var n) ? int.Parse(n) : 0];
    await s.ReadExactlyAsync(req.Body);
    return req;
}

static async Task Reply(Stream s, int status, string type, byte[] body)
{
    var head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Gateway") +
        "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
    Console.Error.WriteLine("servers:   -> " + status);
    await s.WriteAsync(Encoding.ASCII.GetBytes(head));
    await s.WriteAsync(body);
    await s.FlushAsync();
}

class Entry
{
    public string Id, Uuid, Name, Extra;
    public int Score;
    public long Time;
}

class Request
{
    public string Method, Target;
    public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public byte[] Body;
}
