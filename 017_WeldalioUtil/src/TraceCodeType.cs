/*
 * Static string fields whose values match their names; they are fields, not constants, so any code
 * can reassign them.
 */
namespace Weldalio.Util;

public static class TraceCodeType
{
    public static string Defualt = "Defualt";
    
    public static string RequestDelay = "RequestDelay";
    
    public static string RequestEmpty = "RequestEmpty";
    
    public static string OutMemory = "OutMemory";
}
