namespace Weldalio.Sdk.Indicator
{
    /// <summary>
    /// The level from which the native script parser reports to its logger callback
    /// (MyScriptParserDllImport.SetParserLoggerCallback): everything from Debug when the quote
    /// log's debug switch is on, else only errors.
    /// </summary>
    public enum LogLevelEnumJob
    {
        Debug = 0,
        Error = 1,
    }
}
