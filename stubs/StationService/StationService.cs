// Stand-in for the station web service (a paid upload account service that cannot be had here); reached through http_proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class StationService
{
    readonly int port;
    readonly string dataDir;
    readonly HashSet<string> active = new HashSet<string>();
    TcpListener listener;

    public List<byte[]> Received { get; } = new List<byte[]>();

    public StationService(int port, string dataDir)
    {
        this.port = port;
        this.dataDir = dataDir;
    }

    public void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    public void Stop() => listener?.Stop();

    public void Activate(string macHex)
    {
        lock (active) active.Add(macHex.ToUpperInvariant());
    }

    bool IsActive(string mac)
    {
        lock (active) return mac != null && active.Contains(mac.ToUpperInvariant());
    }

    void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var buffer = new MemoryStream();
                var chunk = new byte[8192];
                int headerEnd;
                while ((headerEnd = IndexOfHeaderEnd(buffer)) < 0)
                {
                    int n = stream.Read(chunk, 0, chunk.Length);
                    if (n <= 0) return;
                    buffer.Write(chunk, 0, n);
                }
                var all = buffer.ToArray();
                var lines = Encoding.ASCII.GetString(all, 0, headerEnd).Split(new[] { "\r\n" }, StringSplitOptions.None);
                var request = lines[0].Split(' ');
                int length = 0;
                bool expectContinue = false;
                foreach (var line in lines)
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                    if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) length = int.Parse(value);
                    if (name.Equals("Expect", StringComparison.OrdinalIgnoreCase)) expectContinue = true;
                }
                var body = new MemoryStream();
                body.Write(all, headerEnd + 4, all.Length - headerEnd - 4);
                if (expectContinue && body.Length < length)
                    Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                while (body.Length < length)
                {
                    int n = stream.Read(chunk, 0, chunk.Length);
                    if (n <= 0) break;
                    body.Write(chunk, 0, n);
                }
                Respond(stream, request[0], request.Length > 1 ? request[1] : "", body.ToArray());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("StationService: " + e.Message);
            }
        }
    }

    static int IndexOfHeaderEnd(MemoryStream buffer)
    {
        var b = buffer.GetBuffer();
        for (int i = 0; i + 3 < buffer.Length; i++)
            if (b[i] == '\r' && b[i + 1] == '\n' && b[i + 2] == '\r' && b[i + 3] == '\n') return i;
        return -1;
    }

    void Respond(Stream stream, string method, string target, byte[] body)
    {
        if (method == "PUT")
        {
            lock (Received) Received.Add(body);
            string reply;
            if (body.Length < 7) reply = "Bad Packet";
            else if (!IsActive($"{body[4]:X2}{body[5]:X2}{body[6]:X2}")) reply = "Account Inactive";
            else if ((body.Length == 147 && body[1] == 4 && body[3] <= 1) || (body.Length == 321 && body[1] == 5)) reply = "0\n#WL*\n";
            else reply = "Bad Packet";
            Send(stream, 200, "OK", Encoding.ASCII.GetBytes(reply));
        }
        else if (method == "GET")
        {
            string mac = QueryValue(target, "mac");
            string file = mac == null ? null : Path.Combine(dataDir, mac.ToUpperInvariant());
            if (!IsActive(mac)) Send(stream, 403, "Forbidden", Encoding.ASCII.GetBytes("Account Inactive"));
            else if (!File.Exists(file)) Send(stream, 404, "Not Found", Encoding.ASCII.GetBytes("Not Found"));
            else Send(stream, 200, "OK", File.ReadAllBytes(file));
        }
        else Send(stream, 400, "Bad Request", Encoding.ASCII.GetBytes("Bad Request"));
    }

    static string QueryValue(string target, string key)
    {
        int q = target.IndexOf('?');
        if (q < 0) return null;
        foreach (var pair in target.Substring(q + 1).Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == key) return Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return null;
    }

    static void Send(Stream stream, int code, string reason, byte[] body)
    {
        Write(stream, Encoding.ASCII.GetBytes($"HTTP/1.1 {code} {reason}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
        Write(stream, body);
    }

    static void Write(Stream stream, byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    static void Main(string[] args)
    {
        var service = new StationService(int.Parse(args[0]), args[1]);
        service.Start();
        Console.WriteLine($"StationService listening on 127.0.0.1:{args[0]}, data in {args[1]}");
        Thread.Sleep(Timeout.Infinite);
    }
}
