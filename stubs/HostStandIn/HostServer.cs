// Stand-in for the outside HTTP hosts the program names (configuration, updates, menu, ads, video
// API, video files, statistics, feedback). It holds no answers of its own: it serves the folder it
// is given, as FOLDER/HOST/PATH?QUERY if that file exists, else FOLDER/HOST/PATH, else 404. It is
// reached as an HTTP proxy (http_proxy=http://127.0.0.1:PORT) and also answers plain requests by
// their Host header. Each request line (with its Range header) and each POST body is written to its log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace HostStandIn
{
    public class HostServer
    {
        private readonly string folder;
        private readonly TextWriter log;
        private TcpListener listener;

        public int Port { get; private set; }

        public HostServer(string folder, TextWriter log)
        {
            this.folder = folder;
            this.log = TextWriter.Synchronized(log);
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread thread = new Thread(Accept);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine))
                        return;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string range;
                    headers.TryGetValue("Range", out range);
                    log.WriteLine(range == null ? requestLine : requestLine + " Range: " + range);
                    string[] parts = requestLine.Split(' ');
                    string method = parts[0];
                    string length;
                    if (headers.TryGetValue("Content-Length", out length))
                    {
                        byte[] body = ReadBytes(stream, int.Parse(length));
                        log.WriteLine(Encoding.UTF8.GetString(body));
                    }
                    string target = parts.Length > 1 ? parts[1] : "/";
                    string host;
                    Uri uri;
                    if (Uri.TryCreate(target, UriKind.Absolute, out uri))
                    {
                        host = uri.Host;
                        target = uri.PathAndQuery;
                    }
                    else
                    {
                        headers.TryGetValue("Host", out host);
                        host = (host ?? "").Split(':')[0];
                    }
                    Respond(stream, method, FindFile(host, target), range);
                }
                catch (Exception e)
                {
                    log.WriteLine("error: " + e.Message);
                }
            }
        }

        private string FindFile(string host, string target)
        {
            string root = Path.GetFullPath(folder);
            int question = target.IndexOf('?');
            string path = Uri.UnescapeDataString(question >= 0 ? target.Substring(0, question) : target);
            List<string> candidates = new List<string>();
            if (question >= 0)
                candidates.Add(path + target.Substring(question));
            candidates.Add(path);
            foreach (string candidate in candidates)
            {
                string file = Path.GetFullPath(Path.Combine(root, host, candidate.TrimStart('/')));
                if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                    return file;
            }
            return null;
        }

        private void Respond(Stream stream, string method, string file, string range)
        {
            if (file == null)
            {
                WriteHead(stream, "404 Not Found", "text/plain", 0, null);
                return;
            }
            byte[] data;
            // Shared for writing, so the folder's files can be replaced while they are served.
            using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                data = ReadBytes(input, (int)input.Length);
            }
            long start = 0, end = data.Length - 1;
            string status = "200 OK";
            string contentRange = null;
            // Only the first range in the form start-end or start- is read; a suffix range such as
            // bytes=-500 does not match, so the whole file is sent with 200, unlike HTTP, where it
            // asks for the last 500 bytes.
            Match match = range == null ? Match.Empty : Regex.Match(range, @"bytes=(\d+)-(\d*)");
            if (match.Success)
            {
                start = long.Parse(match.Groups[1].Value);
                if (match.Groups[2].Value.Length > 0)
                    end = Math.Min(end, long.Parse(match.Groups[2].Value));
                if (start >= data.Length)
                {
                    WriteHead(stream, "416 Range Not Satisfiable", "text/plain", 0, "bytes */" + data.Length);
                    return;
                }
                status = "206 Partial Content";
                contentRange = "bytes " + start + "-" + end + "/" + data.Length;
            }
            long count = end - start + 1;
            WriteHead(stream, status, ContentType(file), count, contentRange);
            if (method != "HEAD")
                stream.Write(data, (int)start, (int)count);
        }

        private static void WriteHead(Stream stream, string status, string contentType, long length, string contentRange)
        {
            StringBuilder head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(status).Append("\r\n");
            head.Append("Content-Type: ").Append(contentType).Append("\r\n");
            head.Append("Content-Length: ").Append(length).Append("\r\n");
            head.Append("Accept-Ranges: bytes\r\n");
            if (contentRange != null)
                head.Append("Content-Range: ").Append(contentRange).Append("\r\n");
            head.Append("Connection: close\r\n\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        private static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json";
                case ".xml": return "text/xml";
                case ".txt": return "text/plain";
                case ".html": return "text/html";
                case ".mp4": return "video/mp4";
                case ".wav": return "audio/wav";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// One header line without its line end; null at the end of the stream.
        /// </summary>
        public static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] body = new byte[count];
            int read = 0, n;
            while (read < count && (n = stream.Read(body, read, count - read)) > 0)
                read += n;
            return body;
        }
    }
}
