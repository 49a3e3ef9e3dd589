// Stand-in for the WebSocket server library (not served by NuGet): its log, written to the console.
using System;

namespace WSServer
{
    public static class WSServerLog
    {
        public static LogLevel Level = LogLevel.Info;

        internal static void Write(LogLevel level, string message)
        {
            if (level >= Level)
                Console.WriteLine("{0} [{1}] {2}", DateTime.Now, level, message);
        }
    }
}
