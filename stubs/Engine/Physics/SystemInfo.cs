// Stand-in for Unity's engine: SystemInfo, DeviceType, Network and NetworkPlayer (values read from this machine).
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType { Desktop = 3 }

    public static class SystemInfo
    {
        static string deviceId;

        // A GUID kept in a file under persistentDataPath: stable for one data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null) return deviceId;
                string path = Path.Combine(Application.persistentDataPath, "device-id");
                // The identifier stays in memory only; if the file cannot be read or written, a
                // new GUID is made and kept for this process alone, so the next run gets a
                // different one, while Unity gives the same identifier on one device across runs.
                try
                {
                    if (File.Exists(path)) deviceId = File.ReadAllText(path).Trim();
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllText(path, deviceId);
                    }
                }
                catch (IOException) { deviceId = deviceId ?? Guid.NewGuid().ToString("N"); }
                catch (UnauthorizedAccessException) { deviceId = deviceId ?? Guid.NewGuid().ToString("N"); }
                return deviceId;
            }
        }

        public static string deviceModel
        {
            get
            {
                string model = ReadLine("/sys/class/dmi/id/product_name") ?? ReadLine("/proc/device-tree/model");
                return string.IsNullOrEmpty(model) ? RuntimeInformation.OSDescription : model.TrimEnd('\0');
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        // No graphics device on this machine, as in Unity's null device.
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        /// <summary>
        /// Without a "model name" line in /proc/cpuinfo (on Windows, macOS or some ARM kernels),
        /// this gives only the architecture name, where Unity gives the processor's name.
        /// </summary>
        public static string processorType { get { return CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }

        public static int processorFrequency
        {
            // Without /proc/cpuinfo or a "cpu MHz" line in it, this gives 0, while Unity reports
            // the processor's frequency in MHz.
            get { double mhz; return double.TryParse(CpuInfo("cpu MHz"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz) ? (int)mhz : 0; }
        }

        // Megabytes of memory this process may use (the machine's, or its container's limit).
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        static string ReadLine(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim() : null; }
            catch (Exception) { return null; }
        }

        static string CpuInfo(string key)
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo")) return null;
                string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith(key));
                return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (Exception) { return null; }
        }
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get; internal set; }
    }

    public static class Network
    {
        // The machine's first IPv4 address that is up and not loopback, else 127.0.0.1.
        public static NetworkPlayer player
        {
            get
            {
                string ip = "127.0.0.1";
                try
                {
                    var addr = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                        .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                    if (addr != null) ip = addr.Address.ToString();
                }
                catch (NetworkInformationException) { }
                return new NetworkPlayer { ipAddress = ip };
            }
        }
    }
}
