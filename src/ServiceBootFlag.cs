/// <summary>
/// Windows service start types, numbered 0 through 4 as the service control manager defines them.
/// </summary>
public enum ServiceBootFlag
{
    Start = 0,
    SystemStart = 1,
    AutoStart = 2,
    DemandStart = 3,
    Disabled = 4,
}
