/*
 * Searches every vendor's handle for cameras, then shows a progress form while a background thread
 * pushes the broker settings from config.json to each found camera in turn and hands the failed
 * serials to the form. The handles are created once, used by both phases, and disposed only after
 * the form's message loop ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlroRo.DeviceSDK;
using AlroRo.DeviceSDK.HXDevice;
using AlroRo.DeviceSDK.lmp;
using AlroRo.DeviceSDK.QYDevice;
using AlroRo.DeviceSDK.SJDevice;
using AlroRo.DeviceSDK.XLTDevice;
using AlroRo.DeviceSDK.ZSDevice;

namespace AlroRo
{
    static class Program
    {
        /// <summary>
        /// 搜索所有厂商的相机，然后在 LoadingForm 显示进度的同时逐台下发配置
        /// </summary>
        [STAThread]
        static void Main()
        {
            IDeviceHandle[] handles =
            {
                new ZSSdkImpl(), new HXSdkImpl(), new QYSdkImpl(), new XLTSdkImpl(), new SJSdkImpl(), new QLMSdkImpl()
            };
            List<KeyValuePair<DeviceInfo, IDeviceHandle>> cameras = FindCameras(handles);

            Application.EnableVisualStyles();
            LoadingForm form = new LoadingForm(cameras.Select(c => c.Key.serialNo).ToArray());
            // Configuring starts only once the form is shown, so its progress updates have a
            // visible form to land in; the background flag lets the process exit if the form is
            // closed mid-run.
            form.Shown += (s, e) => new Thread(() => form.CompleteLoading(SetCameras(cameras, form))) { IsBackground = true }.Start();
            Application.Run(form);

            foreach (IDeviceHandle handle in handles)
            {
                handle.Dispose();
            }
        }

        /// <summary>
        /// Every handle searches whatever InitSdk answered: XLT's InitSdk always answers false and
        /// its search still works. Searches that report through callbacks get a few seconds.
        /// </summary>
        internal static List<KeyValuePair<DeviceInfo, IDeviceHandle>> FindCameras(IDeviceHandle[] handles)
        {
            var cameras = new List<KeyValuePair<DeviceInfo, IDeviceHandle>>();
            foreach (IDeviceHandle handle in handles)
            {
                handle.InitSdk();
                handle.FindDevice(info =>
                {
                    // Searches may report from other threads, so each add is locked.
                    lock (cameras)
                    {
                        cameras.Add(new KeyValuePair<DeviceInfo, IDeviceHandle>(info, handle));
                    }
                });
            }
            // One shared three-second wait covers all handles, since every search was started
            // before it; handles whose search calls back before returning have already finished.
            Thread.Sleep(3000);
            foreach (IDeviceHandle handle in handles)
            {
                handle.StopFind();
            }
            lock (cameras)
            {
                // A copy is taken under the lock so a callback arriving after StopFind cannot
                // change the list being returned.
                return cameras.ToList();
            }
        }

        /// <summary>
        /// 逐台下发配置，返回失败（返回 false 或抛出异常）的相机序列号
        /// </summary>
        internal static string[] SetCameras(List<KeyValuePair<DeviceInfo, IDeviceHandle>> cameras, LoadingForm form)
        {
            var failed = new List<string>();
            foreach (var camera in cameras)
            {
                form.CurrentProcessItem = camera.Key.serialNo;
                // Catching per camera keeps one throwing camera from stopping the rest.
                try
                {
                    if (!camera.Value.SetDeviceConfig(camera.Key, ConfigHelp.MqttConfigDada))
                    {
                        failed.Add(camera.Key.serialNo);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"相机：{camera.Key.serialNo} 配置出错：{e.Message}");
                    failed.Add(camera.Key.serialNo);
                }
            }
            return failed.ToArray();
        }
    }
}
