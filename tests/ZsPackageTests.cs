/*
 * Runs the whole program against two ZS camera lines and an FTP server started as a child process,
 * then checks what reached the FTP root and the cameras' state files. The R5D-V1 camera must
 * receive server_conf.json filled from ConfigHelp's broker settings and be rebooted once. The
 * program is started only after WaitForPort sees the FTP server accepting connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using AlroRo.DeviceSDK;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlroRo.Tests
{
    /// <summary>
    /// ZS R cameras get their package over FTP; the camera's FTP server is stood in for by
    /// Debian's python3-pyftpdlib on port 21 of this machine.
    /// </summary>
    public class ZsPackageTests
    {
        [Fact]
        public void RCamerasGetTheirPackageWithTheServerSettingsAndRebootAndOtherModelsFail()
        {
            using (var folder = new StandInFolder("ZS 1A2B3C4D-00000010 127.0.0.1 1.0.0.1 R5D-V1", "ZS 1A2B3C4D-00000011 127.0.0.2 1.0.0.1 X9"))
            {
                string ftpRoot = Directory.CreateDirectory(folder.PathOf("ftp")).FullName;
                using (Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                    $"-m pyftpdlib -i 127.0.0.1 -p 21 -u admin -P 123456 -d {ftpRoot} -w") { UseShellExecute = false, RedirectStandardError = true }))
                {
                    try
                    {
                        WaitForPort(21);
                        // The package folder is found beside the entry executable, so the program itself runs.
                        using (Process program = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlroRo.exe")) { UseShellExecute = false }))
                        {
                            // The program must exit within 60 seconds. The FTP server is killed in
                            // finally whether or not it does.
                            Assert.True(program.WaitForExit(60000));
                        }
                    }
                    finally
                    {
                        ftp.Kill();
                    }
                }

                JObject conf = JObject.Parse(File.ReadAllText(Path.Combine(ftpRoot, "server_conf.json")));
                MqttConfigDada broker = ConfigHelp.MqttConfigDada;
                // Both image flags are expected off and open_offline on.
                Assert.Equal(new[] { broker.cloudDomain, broker.cameraMqtt, broker.cameraMqttPort, broker.userName, broker.password, "0", "0", "1" },
                    new[] { "cloud_ip", "server_ip", "server_port", "mqtt_user_name", "mqtt_password", "send_big_image", "send_small_image", "open_offline" }
                        .Select(k => (string)conf[k]));
                Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(folder.PathOf("1A2B3C4D-00000010.json")))["reboots"]);
                // A model of neither family answers false before any upload or reboot.
                Assert.Null(JObject.Parse(File.ReadAllText(folder.PathOf("1A2B3C4D-00000011.json")))["reboots"]);
            }
        }

        private static void WaitForPort(int port)
        {
            // Connects up to 51 times. Failures 0 to 49 are caught and followed by a 100 ms pause,
            // and the 51st failure propagates, so waiting ends after about 5 seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
