/*
 * Adapts GMS library logging to the application logger: the level is chosen once from
 * Logger.DebugLogLevel, and every library line is written at Info with a "Gms:" prefix.
 */
using CSharpGMS;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Custom
{

public class CustomeLogger : ILoggerHandler
{
    public GmsLoggerLevel Level { get; set; }= GmsLoggerLevel.Debug;

    public CustomeLogger()
    {
        // Any value other than 4 or 2 leaves the level at Debug.
        if (Logger.DebugLogLevel == 4) //Info(4)
        {
            Level = GmsLoggerLevel.Info;
        }
        else if (Logger.DebugLogLevel == 2) //Warning(2)
        {
            Level = GmsLoggerLevel.Warn;
        }
        else
        {
            Level = GmsLoggerLevel.Debug;
        }
    }

    public void OnOutput(string logContent)
    {
        Weldalio.Core.Protocols.Logger.Info("Gms:"+logContent);
    }
}
}
