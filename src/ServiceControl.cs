/// <summary>
/// Windows service control codes 1 through 10, covering stop, pause, continue and network binding
/// changes.
/// </summary>
public enum ServiceControl
{
    Stop = 1,
    Pause = 2,
    Continue = 3,
    Interrogate = 4,
    Shutdown = 5,
    ParamChange = 6,
    NetBindAdd = 7,
    NetBindRemove = 8,
    NetBindEnable = 9,
    NetBindDisable = 10,
}
