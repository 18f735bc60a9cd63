// Stand-in for the hub (a device): serves one folder laid out as the hub's card,
// <disc>/<job>/<ext>/<name>.<ext>, by TCP commands and by FTP.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Hub
{
    public class Program
    {
        /// <summary>
        /// mono Hub.exe folder [tcpPort 7000] [ftpPort 21] [serial] [version]
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Hub.exe folder [tcpPort] [ftpPort] [serial] [version]");
                return;
            }
            int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 7000;
            int ftpPort = args.Length > 2 ? int.Parse(args[2]) : 21;
            new CommandServer(args[0], tcpPort, args.Length > 3 ? args[3] : "HUB0001", args.Length > 4 ? args[4] : "1.0.0").Start();
            new FtpServer(args[0], ftpPort).Start();
            Console.WriteLine("Hub serving " + args[0] + ": TCP " + tcpPort + ", FTP " + ftpPort);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Accepts connections on port, each served on its own background thread.
        /// </summary>
        internal static void listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
