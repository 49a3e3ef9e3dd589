/*
 * Lists OPOS devices of one type through PosExplorer. GetScales and GetDrawers pass fixed type
 * names to GetDevices, which returns a dictionary where each device's service object name is both
 * key and value.
 */
using Microsoft.PointOfService;
using System;
using System.Collections.Generic;

namespace ValteVel.Services
{
    class OPOS
    {
        public static Dictionary<string, string> GetScales()
        {
            return OPOS.GetDevices("Scale");
        }

        public static Dictionary<string, string> GetDrawers()
        {
            return OPOS.GetDevices("CashDrawer");
        }

        public static Dictionary<string, string> GetDevices(string ADeviceType)
        {
            Dictionary<string, string> deviceList = new Dictionary<string, string>();
            PosExplorer posExplorer = new PosExplorer();
            // The outer pass over every OPOS or level-1 compatible device only decides whether the
            // requested type is present; the names come from the inner query.
            foreach (DeviceInfo device in posExplorer.GetDevices(DeviceCompatibilities.OposAndCompatibilityLevel1))
            {
                string deviceType = device.Type;
                if (deviceType == ADeviceType)
                {
                    // The inner query repeats once for each matching device. With two scales the
                    // same list is read twice, and the ContainsKey check skips the second pass
                    // where Add would otherwise throw on a duplicate key.
                    DeviceCollection devices = posExplorer.GetDevices(deviceType);
                    if (devices.Count > 0)
                    {
                        for (int index = 0; index < devices.Count; ++index)
                        {
                            if (devices[index].Type.Equals(deviceType))
                            {
                                if (!deviceList.ContainsKey(devices[index].ServiceObjectName))
                                    deviceList.Add(devices[index].ServiceObjectName, devices[index].ServiceObjectName);
                            }
                        }
                    }
                }
            }
            return deviceList;
        }
    }
}
