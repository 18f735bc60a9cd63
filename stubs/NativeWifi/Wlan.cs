// Stand-in for the PC's Wi-Fi adapter (a device): the data types of the WLAN API the program reads.
using System;

namespace NativeWifi
{
    public static class Wlan
    {
        [Flags]
        public enum WlanAvailableNetworkFlags
        {
            Connected = 1,
            HasProfile = 2
        }

        public enum WlanNotificationSource
        {
            ACM,
            MSM
        }

        public enum WlanNotificationCodeAcm
        {
            ScanComplete = 7,
            ConnectionComplete = 10,
            ConnectionAttemptFail = 11
        }

        public enum WlanNotificationCodeMsm
        {
            Connected = 4
        }

        /// <summary>
        /// The network name as the adapter reports it: raw bytes.
        /// </summary>
        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        /// <summary>
        /// One network of a scan. profileName is empty until the network has been joined.
        /// </summary>
        public class WlanAvailableNetwork
        {
            public string profileName { get; set; }
            public Dot11Ssid dot11Ssid { get; set; }
            public bool securityEnabled { get; set; }
            public WlanAvailableNetworkFlags flags { get; set; }
            public uint reserved { get; set; }
        }

        public struct WlanNotificationData
        {
            public WlanNotificationSource notificationSource;
            public int notificationCode;

            /// <summary>
            /// The code as the enum of its source.
            /// </summary>
            public object NotificationCode
            {
                get
                {
                    if (notificationSource == WlanNotificationSource.MSM)
                        return (WlanNotificationCodeMsm)notificationCode;
                    return (WlanNotificationCodeAcm)notificationCode;
                }
            }
        }

        public struct WlanConnectionNotificationData
        {
            public string profileName;
        }
    }
}
