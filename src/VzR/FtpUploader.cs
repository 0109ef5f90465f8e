using System;
using System.IO;
using System.Net;

namespace AlroRo.VzR
{
    /// <summary>
    /// Uploads a package folder to a camera's FTP server.
    /// </summary>
    public class FtpUploader
    {
        private readonly string ip;
        private readonly string user;
        private readonly string password;
        private readonly int port;

        public FtpUploader(string ip, string user, string password, int port)
        {
            this.ip = ip;
            this.user = user;
            this.password = password;
            this.port = port;
        }

        /// <summary>
        /// Uploads every file of localDir under remoteDir. Returns true only when all of them went
        /// up; a failed file is logged and the rest are still tried. handle is the camera's SDK
        /// handle and is not used for the transfer.
        /// </summary>
        public bool UploadDirectory(int handle, string localDir, string remoteDir)
        {
            // The caller builds Windows paths; on other systems the separators are changed here.
            localDir = localDir.Replace('\\', Path.DirectorySeparatorChar);
            bool success = true;
            foreach (string file in Directory.GetFiles(localDir))
            {
                string uri = $"ftp://{ip}:{port}{remoteDir.TrimEnd('/')}/{Path.GetFileName(file)}";
                try
                {
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(user, password);
                    request.UseBinary = true;
                    byte[] data = File.ReadAllBytes(file);
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    {
                        Console.WriteLine($"上传 {uri}：{response.StatusDescription}");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"上传 {uri} 失败：{e.Message}");
                    success = false;
                }
            }
            return success;
        }
    }
}
