/// <summary>
/// Error-control levels 0 through 3 that tell Windows how to react when a service fails at startup.
/// </summary>
public enum ServiceError
{
    Ignore = 0,
    Normal = 1,
    Severe = 2,
    Critical = 3,
}
