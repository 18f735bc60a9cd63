using System.IO;
using System.Net;
using System.Net.Sockets;
using SymeTra.Data;
using Xunit;

namespace SymeTra.Tests
{
    public class FTPHelperTests
    {
        /// <summary>
        /// FTPHelper reaches the hub at the HubAddress setting; here the hub stand-in's FTP server.
        /// </summary>
        [Fact]
        public void GetFileSize_ReadsSizeAndThrowsForMissingFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "sd1", "2024_05_06_pipe", "mp4"));
            // The file holds 1234 zero bytes, so the size read back over FTP must be exactly 1234.
            File.WriteAllBytes(Path.Combine(dir, "sd1", "2024_05_06_pipe", "mp4", "v1.mp4"), new byte[1234]);
            // Binding port 0 lets the system choose a free port; stopping the listener releases it
            // for the FTP server.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            new Hub.FtpServer(dir, port).Start();

            Properties.Settings.Default.HubAddress = "127.0.0.1:" + port;
            FTPHelper ftp = new FTPHelper();
            string url = ftp.FTPAddress + "/sd1/2024_05_06_pipe/mp4/";
            Assert.Equal(1234, ftp.GetFileSize(url + "v1.mp4"));
            // A name absent from the folder makes the size request fail with WebException.
            Assert.Throws<WebException>(() => ftp.GetFileSize(url + "none.mp4"));
        }
    }
}
