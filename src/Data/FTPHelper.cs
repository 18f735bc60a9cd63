/*
 * Asks an FTP server for a file's size by sending a SIZE request with this instance's username and
 * password fields, returning the length the server reports.
 */
using System.IO;
using System.Net;

namespace SymeTra.Data
{
    public class FTPHelper
    {
        internal string FTPAddress = "ftp://" + Properties.Settings.Default.HubAddress;
        internal string FTPUsername = "anonymous";
        internal string FTPPwd = "password";


        /// <summary>
        /// fileurl is passed to Uri as given, not joined with FTPAddress, so it must be a full ftp
        /// URI; errors from GetResponse propagate.
        /// </summary>
        public long GetFileSize(string fileurl)
        {
            long filesize = 0;
            FtpWebRequest openUser = (FtpWebRequest)WebRequest.Create(new System.Uri(fileurl));
            openUser.Method = "SIZE";
            openUser.Credentials = new NetworkCredential(FTPUsername, FTPPwd);
            using (FtpWebResponse response = (FtpWebResponse)openUser.GetResponse())
            {
                filesize = response.ContentLength;
            }
            openUser.Abort();
            openUser = null;
            return filesize;
        }


        public class URLAndPath
        {
            public string ftpUri;
            public string saveFile;
        }
    }
}
