// Stand-in for the vendor's HTTP servers that renbeRo calls: the upgrade server
// (http://www.update-server.example/renbeRo/upgrade/) and the product monitor service
// (http://www.update-server.example/monitor/). Those servers can't be had; renbeRo reaches this one
// through http_proxy, so its own URLs stay. It answers:
//   .../upgrade/check/<version>  "[<md5>]" of the newest archive in the folder whose exe is newer than <version>, else nothing
//   .../upgrade/download/<md5>   the archive renbeRo.exe.<md5> (as "renbeRo.exe makedownloadarchive" writes it)
//   .../monitor/register?...     a new register ID, written with the query to registrations.txt in the folder
// Usage: mono VendorServices.exe <folder of archives> <port>   then   http_proxy=http://127.0.0.1:<port>/ mono renbeRo.exe
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.BZip2;

namespace VendorServices
{
    internal static class Program
    {
        private static string folder;
        private static int lastRegisterID;

        internal static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: VendorServices.exe <folder of archives> <port>");
                return;
            }
            folder = Path.GetFullPath(args[0]);
            Directory.CreateDirectory(folder);
            string registrations = Path.Combine(folder, "registrations.txt");
            if (File.Exists(registrations))
                lastRegisterID = File.ReadAllLines(registrations).Length;

            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("Vendor services stand-in on 127.0.0.1:" + args[1] + ", archives in " + folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? string.Empty;
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }

                    string[] parts = requestLine.Split(' ');
                    string target = parts.Length > 1 ? parts[1] : "/";
                    Uri uri = new Uri(new Uri("http://localhost/"), target);
                    byte[] body = Answer(uri);
                    Console.WriteLine(requestLine + " -> " + (body == null ? "404" : body.Length + " bytes"));

                    string head = body == null
                        ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                        : "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    if (body != null)
                        stream.Write(body, 0, body.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private static byte[] Answer(Uri uri)
        {
            string path = uri.AbsolutePath;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (path.Contains("/upgrade/check/"))
                return Encoding.ASCII.GetBytes(Check(new Version(last)));
            if (path.Contains("/upgrade/download/"))
            {
                string archive = Path.Combine(folder, "renbeRo.exe." + last);
                return File.Exists(archive) ? File.ReadAllBytes(archive) : null;
            }
            if (path.EndsWith("/monitor/register"))
                return Encoding.ASCII.GetBytes(Register(uri.Query).ToString());
            return null;
        }

        /// <summary>
        /// The MD5 of the archive whose exe has the highest version above the asker's, in brackets.
        /// </summary>
        private static string Check(Version askerVersion)
        {
            Version newest = askerVersion;
            string newestMD5 = null;
            foreach (string archive in Directory.GetFiles(folder, "renbeRo.exe.*"))
            {
                string md5 = Path.GetExtension(archive).TrimStart('.');
                if (md5.Length != 32)
                    continue;
                string exe = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe");
                using (Stream input = File.OpenRead(archive))
                using (Stream output = File.Create(exe))
                {
                    BZip2.Decompress(input, output, false);
                }
                Version version = AssemblyName.GetAssemblyName(exe).Version;
                File.Delete(exe);
                if (version > newest)
                {
                    newest = version;
                    newestMD5 = md5;
                }
            }
            return newestMD5 == null ? string.Empty : "[" + newestMD5 + "]";
        }

        private static int Register(string query)
        {
            lock (folder)
            {
                int id = ++lastRegisterID;
                File.AppendAllText(Path.Combine(folder, "registrations.txt"), id + " " + query + Environment.NewLine);
                return id;
            }
        }
    }
}
