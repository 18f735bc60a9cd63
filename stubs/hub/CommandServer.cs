// Stand-in for the hub (a device): its TCP service of newline-ended JSON commands.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hub
{
    public class CommandServer
    {
        private string folder;
        private int port;
        private string serialNo;
        private string version;

        public CommandServer(string folder, int port, string serialNo, string version)
        {
            this.folder = folder;
            this.port = port;
            this.serialNo = serialNo;
            this.version = version;
        }

        public void Start()
        {
            Program.listen(port, serve);
        }

        /// <summary>
        /// Answers {"JobInfo":"SearchAll"} and {"SystemInfo":"Get"}; KeepAlive and anything else get
        /// no answer.
        /// </summary>
        private void serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                    StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        JObject command = JObject.Parse(line);
                        if ((string)command["JobInfo"] == "SearchAll")
                            writer.WriteLine(JsonConvert.SerializeObject(new { JobInfo = new { Jobs = getJobs() } }));
                        else if ((string)command["SystemInfo"] == "Get")
                            writer.WriteLine(JsonConvert.SerializeObject(new { SystemInfo = new { SerialNo = serialNo, Version = version } }));
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Every job folder of every disc, with the files under its extension folders. The times are
        /// the file's last write, in unix seconds.
        /// </summary>
        private object[] getJobs()
        {
            return new DirectoryInfo(folder).GetDirectories().SelectMany(disc => disc.GetDirectories().Select(job => new
            {
                JobName = job.Name,
                Files = job.GetDirectories().SelectMany(ext => ext.GetFiles("*." + ext.Name).Select(f => new
                {
                    FileName = Path.GetFileNameWithoutExtension(f.Name),
                    Extension = ext.Name,
                    StartTime = new DateTimeOffset(f.LastWriteTimeUtc).ToUnixTimeSeconds().ToString(),
                    EndTime = new DateTimeOffset(f.LastWriteTimeUtc).ToUnixTimeSeconds().ToString(),
                    Size = f.Length,
                    DiscName = "/mnt/" + disc.Name
                })).ToArray()
            })).ToArray();
        }
    }
}
