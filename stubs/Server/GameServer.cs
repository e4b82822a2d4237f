// Stand-in for the game's server: listens on 127.0.0.1 and answers startsession.php from
// startsession.json and redeem.php from coupons.json, both read from its data folder at each request.
// Clients reach it as their HTTP proxy, so requests come in absolute form (GET http://host/path?query), or for
// https as CONNECT host:443, then TLS with server.pfx, a self-signed certificate for the game's host made for this
// stand-in alone (clients trust it through server.cer), and the request inside in origin form.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public static class GameServer
{
    static readonly X509Certificate2 certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.pfx"), string.Empty);

    // Usage: Server.exe PORT [DATA_FOLDER]; the data folder is the program's own by default.
    public static void Main(string[] args)
    {
        int port = Start(int.Parse(args[0]), args.Length > 1 ? args[1] : AppDomain.CurrentDomain.BaseDirectory);
        Console.WriteLine("Game server stand-in on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    // Starts listening (port 0 takes a free one) and returns the port.
    public static int Start(int port, string dataFolder)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        var thread = new Thread(() =>
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    try { Serve(client.GetStream(), dataFolder); }
                    catch (IOException) { }
                    catch (AuthenticationException) { }
                }
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    // origin is "https://host" inside a CONNECT tunnel, where the request names only the path.
    static void Serve(Stream stream, string dataFolder, string origin = null)
    {
        var reader = new StreamReader(stream, Encoding.ASCII);
        string requestLine = reader.ReadLine() ?? string.Empty;
        while (!string.IsNullOrEmpty(reader.ReadLine())) { }

        string[] parts = requestLine.Split(' ');
        if (parts[0] == "CONNECT" && parts.Length > 1)
        {
            byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
            stream.Write(established, 0, established.Length);
            using (var tls = new SslStream(stream))
            {
                tls.AuthenticateAsServer(certificate);
                Serve(tls, dataFolder, "https://" + parts[1].Split(':')[0]);
            }
            return;
        }
        if (origin != null && parts.Length > 1)
        {
            parts[1] = origin + parts[1];
            requestLine = string.Join(" ", parts);
        }
        Console.WriteLine("Server: " + requestLine);
        Uri uri;
        string body = null;
        if (parts.Length > 1 && Uri.TryCreate(parts[1], UriKind.Absolute, out uri))
        {
            if (uri.AbsolutePath == "/LaneSplitter/startsession.php")
                body = File.ReadAllText(Path.Combine(dataFolder, "startsession.json"));
            else if (uri.AbsolutePath == "/LaneSplitter/redeem.php")
                body = Redeem(uri.Query, dataFolder);
        }

        string status = body == null ? "404 Not Found" : "200 OK";
        byte[] content = Encoding.UTF8.GetBytes(body ?? "Not found");
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: application/json\r\nContent-Length: "
            + content.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head, 0, head.Length);
        stream.Write(content, 0, content.Length);
    }

    // The coupon's answer from coupons.json; an unknown coupon answers an error.
    static string Redeem(string query, string dataFolder)
    {
        string coupon = string.Empty;
        foreach (string pair in query.TrimStart('?').Split('&'))
            if (pair.StartsWith("coupon="))
                coupon = Uri.UnescapeDataString(pair.Substring(7));
        var coupons = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "coupons.json")));
        JToken answer = coupons[coupon];
        return answer != null ? answer.ToString() : new JObject { ["error"] = "Unknown coupon" }.ToString();
    }
}
