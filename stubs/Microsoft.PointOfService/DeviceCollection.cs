// Stand-in for POS for .NET (not served by NuGet): a read-only list of devices.
using System.Collections;

namespace Microsoft.PointOfService
{
    public class DeviceCollection : ReadOnlyCollectionBase
    {
        public DeviceInfo this[int index]
        {
            get { return (DeviceInfo)InnerList[index]; }
        }

        internal void Add(DeviceInfo device)
        {
            InnerList.Add(device);
        }
    }
}
