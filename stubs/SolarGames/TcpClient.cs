// Replacement for SolarGames.Networking.TcpClient (library not served): a TCP link carrying UTF-8
// text messages, each ended by a newline.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace SolarGames.Networking
{
    public class TcpClient
    {
        public delegate void TcpClientEventHandler(TcpClient client);
        public delegate void IncomingStringEventHandler(string text);
        public event TcpClientEventHandler OnConnect;
        public event TcpClientEventHandler OnDisconnect;
        public event IncomingStringEventHandler OnIncomingString;

        private System.Net.Sockets.TcpClient client;

        /// <summary>
        /// The flag is taken for the callers' sake and not used.
        /// </summary>
        public TcpClient(bool flag)
        {
        }

        public bool Connected
        {
            get { return client != null; }
        }

        /// <summary>
        /// Returns at once; OnConnect follows on success, OnDisconnect on failure.
        /// </summary>
        public void ConnectAsync(string ip, int port)
        {
            new Thread(() => run(ip, port)) { IsBackground = true }.Start();
        }

        public void Send(string text)
        {
            System.Net.Sockets.TcpClient c = client;
            if (c == null)
                return;
            byte[] data = Encoding.UTF8.GetBytes(text + "\n");
            try
            {
                lock (c)
                    c.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                drop(c);
            }
        }

        public void Close()
        {
            drop(client);
        }

        /// <summary>
        /// Connects, then raises OnIncomingString per complete line until the link ends.
        /// </summary>
        private void run(string ip, int port)
        {
            System.Net.Sockets.TcpClient c = new System.Net.Sockets.TcpClient();
            try
            {
                c.Connect(ip, port);
            }
            catch (Exception)
            {
                c.Close();
                OnDisconnect?.Invoke(this);
                return;
            }
            client = c;
            OnConnect?.Invoke(this);
            try
            {
                StreamReader reader = new StreamReader(c.GetStream(), Encoding.UTF8);
                StringBuilder line = new StringBuilder();
                int ch;
                while ((ch = reader.Read()) >= 0)
                {
                    if (ch != '\n')
                        line.Append((char)ch);
                    else
                    {
                        OnIncomingString?.Invoke(line.ToString());
                        line.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
            drop(c);
        }

        /// <summary>
        /// Closes link c and raises OnDisconnect, once per link.
        /// </summary>
        private void drop(System.Net.Sockets.TcpClient c)
        {
            if (c == null || Interlocked.CompareExchange(ref client, null, c) != c)
                return;
            c.Close();
            OnDisconnect?.Invoke(this);
        }
    }
}
