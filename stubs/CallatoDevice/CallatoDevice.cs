// Stand-in for the sonde locator on USB (a device). The locator is the folder named by the
// LOCATOR_STANDIN_FOLDER environment variable: present = plugged in; serial.txt, firmware.txt and
// pid.txt (0x2000 boot, 0x2001 main) describe it; what is written lands in written<target>.ldr.
using System;
using System.IO;
using System.Windows.Threading;

namespace Callato
{
    public class CallatoDevice
    {
        public event EventHandler usbEvent;
        public event EventHandler usbRecognizeEvent;

        public bool isDeviceFound;
        public bool isDeviceAttached;
        public int ourPid;
        public string serialNo;
        public Version firmwareNo;
        public string folder = Environment.GetEnvironmentVariable("LOCATOR_STANDIN_FOLDER");

        /// <summary>
        /// A folder raises no WM_DEVICECHANGE, so its coming and going is polled on the window's
        /// dispatcher instead.
        /// </summary>
        public void registerForDeviceNotifications(IntPtr windowHandle)
        {
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (s, e) =>
            {
                bool present = Directory.Exists(folder);
                if (present && !isDeviceAttached)
                {
                    findTargetDevice();
                }
                else if (!present && isDeviceAttached)
                {
                    detachUsbDevice();
                    usbEvent?.Invoke(this, EventArgs.Empty);
                }
            };
            timer.Start();
        }

        public void findTargetDevice()
        {
            isDeviceFound = isDeviceAttached = Directory.Exists(folder);
            if (!isDeviceFound) return;
            serialNo = read("serial.txt");
            Version version;
            firmwareNo = Version.TryParse(read("firmware.txt"), out version) ? version : null;
            ourPid = Convert.ToInt32(read("pid.txt"), 16);
            usbRecognizeEvent?.Invoke(this, EventArgs.Empty);
            usbEvent?.Invoke(this, EventArgs.Empty);
        }

        public void detachUsbDevice()
        {
            isDeviceFound = isDeviceAttached = false;
        }

        /// <summary>
        /// A removal concerns the locator when it was attached and its folder is gone.
        /// </summary>
        public bool isNotificationForTargetDevice(System.Windows.Forms.Message m)
        {
            return isDeviceAttached && !Directory.Exists(folder);
        }

        /// <summary>
        /// Writes data at offset into the target's memory; offset 0 starts it afresh. Throws an
        /// IOException when the locator is gone.
        /// </summary>
        public void writeData(int target, long offset, byte[] data)
        {
            using (FileStream file = new FileStream(Path.Combine(folder, "written" + target + ".ldr"), offset == 0 ? FileMode.Create : FileMode.Open))
            {
                file.Seek(offset, SeekOrigin.Begin);
                file.Write(data, 0, data.Length);
            }
        }

        private string read(string name)
        {
            string path = Path.Combine(folder, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
    }
}
