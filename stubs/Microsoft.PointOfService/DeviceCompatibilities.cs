// Stand-in for POS for .NET (not served by NuGet): every device in the stand-in's list is an OPOS one.
namespace Microsoft.PointOfService
{
    public enum DeviceCompatibilities
    {
        OposAndCompatibilityLevel1 = 3,
    }
}
