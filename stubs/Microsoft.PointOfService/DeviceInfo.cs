// Stand-in for POS for .NET (not served by NuGet): one installed device.
namespace Microsoft.PointOfService
{
    public class DeviceInfo
    {
        internal DeviceInfo(string type, string serviceObjectName)
        {
            Type = type;
            ServiceObjectName = serviceObjectName;
        }

        public string Type { get; private set; }
        public string ServiceObjectName { get; private set; }
    }
}
