/*
 * Numeric log levels passed to the native library, Debug 0 through Fatal 4.
 */
namespace CSharpGMS;


public enum GmsLoggerLevel
{
    Debug = 0,

    Info = 1,

    Warn = 2,

    error = 3,

    Fatal = 4
}
