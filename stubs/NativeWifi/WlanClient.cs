// Stand-in for the PC's Wi-Fi adapter (a device). The networks in range come from the environment
// variable WIFI_STANDIN_NETWORKS, e.g. "caltavan_hub=secret;HomeNet*": an SSID, "=password" for a
// secured network, "*" at the end for the network the PC is on at start.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace NativeWifi
{
    public class WlanClient
    {
        public bool wlanInit = true;
        /// <summary>
        /// Always exactly one adapter, whatever the PC has; the real WlanClient lists one
        /// WlanInterface per Wi-Fi adapter the system reports, and none on a PC without one.
        /// </summary>
        public WlanInterface[] Interfaces = { new WlanInterface() };

        public class WlanInterface
        {
            public delegate void WlanNotificationEventHandler(Wlan.WlanNotificationData notifyData);
            public delegate void WlanConnectionNotificationEventHandler(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData);
            public event WlanNotificationEventHandler WlanNotification;
            public event WlanConnectionNotificationEventHandler WlanConnectionNotification;

            /// <summary>
            /// SSID to password; null for an open network.
            /// </summary>
            private Dictionary<string, string> networks = new Dictionary<string, string>();
            private HashSet<string> profiles = new HashSet<string>();
            private string connected;

            public WlanInterface()
            {
                string setting = Environment.GetEnvironmentVariable("WIFI_STANDIN_NETWORKS") ?? "";
                foreach (string item in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string s = item.Trim();
                    bool current = s.EndsWith("*");
                    if (current)
                        s = s.Substring(0, s.Length - 1);
                    int eq = s.IndexOf('=');
                    string ssid = eq < 0 ? s : s.Substring(0, eq);
                    networks[ssid] = eq < 0 ? null : s.Substring(eq + 1);
                    if (current)
                    {
                        connected = ssid;
                        profiles.Add(ssid);
                    }
                }
            }

            /// <summary>
            /// Returns at once; ScanComplete follows on a thread-pool thread.
            /// </summary>
            public void Scan()
            {
                // No radio scan happens here: ScanComplete comes as soon as a pool thread runs,
                // and the networks listed afterwards are still those read from the environment
                // variable, whereas the real adapter reports completion only after its driver has
                // scanned.
                ThreadPool.QueueUserWorkItem(o => notify(Wlan.WlanNotificationSource.ACM, (int)Wlan.WlanNotificationCodeAcm.ScanComplete, null));
            }

            /// <summary>
            /// flags is ignored here, while the real call passes it to the WLAN API to decide
            /// whether hidden-network and ad hoc profiles are included.
            /// </summary>
            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(int flags)
            {
                List<Wlan.WlanAvailableNetwork> list = new List<Wlan.WlanAvailableNetwork>();
                lock (profiles)
                {
                    foreach (var n in networks)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(n.Key);
                        bool hasProfile = profiles.Contains(n.Key);
                        Wlan.WlanAvailableNetwork network = new Wlan.WlanAvailableNetwork();
                        network.dot11Ssid = new Wlan.Dot11Ssid { SSID = bytes, SSIDLength = (uint)bytes.Length };
                        network.profileName = hasProfile ? n.Key : "";
                        network.securityEnabled = n.Value != null;
                        network.flags = (n.Key == connected ? Wlan.WlanAvailableNetworkFlags.Connected : 0) | (hasProfile ? Wlan.WlanAvailableNetworkFlags.HasProfile : 0);
                        list.Add(network);
                    }
                }
                return list.ToArray();
            }

            public void DeleteProfile(string profileName)
            {
                lock (profiles)
                    profiles.Remove(profileName);
            }

            internal bool hasProfile(string profileName)
            {
                lock (profiles)
                    return profiles.Contains(profileName);
            }

            /// <summary>
            /// Leaves the current network and joins ssid on a thread-pool thread: an open network, a
            /// saved profile (password null) or the right password succeeds and saves the profile.
            /// </summary>
            internal void connect(string ssid, string password)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    bool ok;
                    lock (profiles)
                    {
                        string key = networks[ssid];
                        ok = key == null || (password == null ? profiles.Contains(ssid) : password == key);
                        connected = ok ? ssid : null;
                        if (ok)
                            profiles.Add(ssid);
                    }
                    if (ok)
                    {
                        notify(Wlan.WlanNotificationSource.MSM, (int)Wlan.WlanNotificationCodeMsm.Connected, ssid);
                        notify(Wlan.WlanNotificationSource.ACM, (int)Wlan.WlanNotificationCodeAcm.ConnectionComplete, ssid);
                    }
                    else
                        notify(Wlan.WlanNotificationSource.ACM, (int)Wlan.WlanNotificationCodeAcm.ConnectionAttemptFail, ssid);
                });
            }

            private void notify(Wlan.WlanNotificationSource source, int code, string profileName)
            {
                Wlan.WlanNotificationData data = new Wlan.WlanNotificationData { notificationSource = source, notificationCode = code };
                WlanNotification?.Invoke(data);
                if (profileName != null)
                    WlanConnectionNotification?.Invoke(data, new Wlan.WlanConnectionNotificationData { profileName = profileName });
            }
        }
    }

    public static class WlanHelper
    {
        public static string GetStringForSSID(Wlan.Dot11Ssid ssid)
        {
            return Encoding.UTF8.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
        }

        public static bool HasProfile(WlanClient.WlanInterface wlanIface, string profileName)
        {
            return wlanIface.hasProfile(profileName);
        }

        public static void ConnectWifi(WlanClient.WlanInterface wlanIface, Wlan.WlanAvailableNetwork network)
        {
            wlanIface.connect(GetStringForSSID(network.dot11Ssid), null);
        }

        public static void ConnectWifi(WlanClient.WlanInterface wlanIface, Wlan.WlanAvailableNetwork network, string password)
        {
            wlanIface.connect(GetStringForSSID(network.dot11Ssid), password);
        }
    }
}
