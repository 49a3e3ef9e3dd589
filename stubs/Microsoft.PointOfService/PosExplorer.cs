// Stand-in for POS for .NET (not served by NuGet). In place of the OPOS device registry, the
// devices installed on this machine are the lines "<type>=<service object name>" of a plain file:
// the one OPOS_DEVICES names, else ~/.opos-devices. No file, no devices.
using System;
using System.IO;

namespace Microsoft.PointOfService
{
    public class PosExplorer
    {
        public DeviceCollection GetDevices(DeviceCompatibilities compatibility)
        {
            return Read(null);
        }

        public DeviceCollection GetDevices(string type)
        {
            return Read(type);
        }

        private static DeviceCollection Read(string type)
        {
            string file = Environment.GetEnvironmentVariable("OPOS_DEVICES")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".opos-devices");
            DeviceCollection devices = new DeviceCollection();
            if (!File.Exists(file))
                return devices;
            foreach (string line in File.ReadAllLines(file))
            {
                int index = line.IndexOf('=');
                if (index <= 0)
                    continue;
                string deviceType = line.Substring(0, index).Trim();
                if (type == null || deviceType == type)
                    devices.Add(new DeviceInfo(deviceType, line.Substring(index + 1).Trim()));
            }
            return devices;
        }
    }
}
