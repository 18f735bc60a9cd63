// Stand-in for the hub (a device): its anonymous, passive FTP server, read only.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Hub
{
    public class FtpServer
    {
        private string root;
        private int port;

        public FtpServer(string folder, int port)
        {
            root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            this.port = port;
        }

        public void Start()
        {
            Program.listen(port, serve);
        }

        /// <summary>
        /// One control connection. Paths are taken from the working directory (CWD) unless they start
        /// with "/"; any login is accepted.
        /// </summary>
        private void serve(TcpClient client)
        {
            string cwd = "/";
            TcpListener passive = null;
            using (client)
            {
                try
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                    StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    writer.WriteLine("220 Hub ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int space = line.IndexOf(' ');
                        string command = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                        string path = command == "CWD" || command == "SIZE" || command == "RETR" ? getPath(cwd, space < 0 ? "" : line.Substring(space + 1)) : null;
                        if (command == "USER")
                            writer.WriteLine("331 Password required");
                        else if (command == "PASS")
                            writer.WriteLine("230 Logged in");
                        else if (command == "TYPE" || command == "OPTS")
                            writer.WriteLine("200 OK");
                        else if (command == "PWD")
                            writer.WriteLine("257 \"" + cwd + "\" is the current directory");
                        else if (command == "CWD" && path != null && Directory.Exists(path))
                        {
                            cwd = "/" + (path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).Substring(root.Length).Replace('\\', '/');
                            writer.WriteLine("250 OK");
                        }
                        else if (command == "PASV")
                        {
                            IPAddress address = ((IPEndPoint)client.Client.LocalEndPoint).Address;
                            passive = new TcpListener(address, 0);
                            passive.Start();
                            int p = ((IPEndPoint)passive.LocalEndpoint).Port;
                            writer.WriteLine("227 Entering Passive Mode (" + address.ToString().Replace('.', ',') + "," + (p >> 8) + "," + (p & 255) + ")");
                        }
                        else if (command == "SIZE" && path != null && File.Exists(path))
                            writer.WriteLine("213 " + new FileInfo(path).Length);
                        else if (command == "RETR" && passive != null && path != null && File.Exists(path))
                        {
                            writer.WriteLine("150 Sending " + Path.GetFileName(path));
                            using (TcpClient data = passive.AcceptTcpClient())
                            using (FileStream file = File.OpenRead(path))
                                file.CopyTo(data.GetStream());
                            passive.Stop();
                            passive = null;
                            writer.WriteLine("226 Transfer complete");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 Bye");
                            break;
                        }
                        else if (command == "CWD" || command == "SIZE" || command == "RETR")
                            writer.WriteLine("550 Not found");
                        else
                            writer.WriteLine("502 Not implemented");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                if (passive != null)
                    passive.Stop();
            }
        }

        /// <summary>
        /// The local path of an FTP path, or null when it lies outside the served folder.
        /// </summary>
        private string getPath(string cwd, string ftpPath)
        {
            string full = Path.GetFullPath(Path.Combine(root, (ftpPath.StartsWith("/") ? ftpPath : cwd + ftpPath).TrimStart('/')));
            return (full + Path.DirectorySeparatorChar).StartsWith(root) ? full : null;
        }
    }
}
