// Stand-in for the game server: answers each endpoint from a file under data/ at the endpoint's path, on 127.0.0.1.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public sealed class StubServer : IDisposable
{
    static readonly Regex ServerListPath = new Regex("^api/android/[^/]+/serverList/[^/]+$");
    static readonly byte[] BlankPng = MakeBlankPng();

    readonly HttpListener listener = new HttpListener();
    // The folders answers come from, first match wins: a test's own answers may stand before the default data/.
    readonly string[] dataDirs;

    public string Url { get; }
    // What the client sent, one log line a request, in order.
    public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

    StubServer(int port, string[] dataDirs)
    {
        this.dataDirs = Array.ConvertAll(dataDirs, Path.GetFullPath);
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
    }

    public static StubServer Start(int port, params string[] dataDirs)
    {
        var server = new StubServer(port, dataDirs);
        server.listener.Start();
        Task.Run(server.Serve);
        return server;
    }

    // The data/ folder: the source folder stubs/Server/data when found above the exe, else the copy beside it.
    public static string DefaultDataDir()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string src = Path.Combine(dir.FullName, "stubs", "Server", "data");
            if (Directory.Exists(src)) return src;
        }
        return Path.Combine(AppContext.BaseDirectory, "data");
    }

    public void Dispose() => listener.Close();

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        if (ctx.Request.IsWebSocketRequest) { RaidRelay.Accept(ctx).Wait(); return; }
        var req = ctx.Request;
        var res = ctx.Response;
        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        try
        {
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/');
            byte[] bytes;
            if (path.StartsWith("img/") || path.EndsWith(".png") || path.EndsWith(".jpg"))
            {
                bytes = BlankPng;
                res.ContentType = "image/png";
            }
            else
            {
                string file = FindFile(ServerListPath.IsMatch(path) ? "api/serverList" : path, req.Url.Query);
                if (file == null)
                {
                    res.StatusCode = 404;
                    bytes = Encoding.UTF8.GetBytes("No answer file for /" + path + "\n");
                    res.ContentType = "text/plain";
                }
                else
                {
                    bytes = Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("{host}", Url).Replace("{hostAddr}", Url.Substring("http://".Length)));
                    res.ContentType = file.EndsWith(".json") ? "application/json" : "text/plain";
                }
            }
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception e)
        {
            res.StatusCode = 500;
            Console.WriteLine(e);
        }
        if (body.Length > 300) body = body.Substring(0, 300) + "...";
        string line = req.HttpMethod + " " + req.Url.PathAndQuery + " " + res.StatusCode + (body.Length > 0 ? " " + body : "");
        Requests.Enqueue(line);
        Console.WriteLine(line);
        res.Close();
    }

    // Tries "<path>/<query with & as _>.json", then "<path>.json", then "<path>" as is.
    string FindFile(string path, string query)
    {
        string queryFileName = Uri.UnescapeDataString(query.TrimStart('?')).Replace('&', '_');
        string[] tries = { queryFileName.Length > 0 ? path + "/" + queryFileName + ".json" : null, path + ".json", path };
        foreach (string dataDir in dataDirs)
            foreach (string t in tries)
            {
                if (t == null) continue;
                string full = Path.Combine(dataDir, t);
                if (File.Exists(full)) return full;
            }
        return null;
    }

    static byte[] MakeBlankPng()
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 }); // 1x1, 8-bit RGBA
        var idat = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(new byte[5]); // filter 0, one clear pixel
        WriteChunk(png, "IDAT", idat.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void WriteChunk(Stream s, string type, byte[] data)
    {
        byte[] head = Encoding.ASCII.GetBytes(type);
        WriteInt(s, (uint)data.Length);
        s.Write(head);
        s.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (byte[] part in new[] { head, data })
            foreach (byte b in part)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        WriteInt(s, ~crc);
    }

    static void WriteInt(Stream s, uint v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
}

public static class Program
{
    // PORT [DATA_DIR...], then "+ PORT [DATA_DIR...]" for each further phone's user: its own answers, the same raid relay.
    public static int Main(string[] args)
    {
        var servers = new System.Collections.Generic.List<StubServer>();
        for (int i = 0; i <= args.Length; i++)
        {
            int end = Array.IndexOf(args, "+", i);
            if (end < 0) end = args.Length;
            if (end == i || !int.TryParse(args[i], out int port))
            {
                Console.Error.WriteLine("usage: Server PORT [DATA_DIR...] [+ PORT [DATA_DIR...]]...");
                return 2;
            }
            string[] dataDirs = end > i + 1 ? args[(i + 1)..end] : new[] { StubServer.DefaultDataDir() };
            servers.Add(StubServer.Start(port, dataDirs));
            Console.WriteLine("Serving " + string.Join(", ", dataDirs) + " at " + servers[^1].Url);
            i = end;
        }
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
