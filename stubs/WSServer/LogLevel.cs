// Stand-in for the WebSocket server library (not served by NuGet): the levels of WSServerLog.
namespace WSServer
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error,
    }
}
