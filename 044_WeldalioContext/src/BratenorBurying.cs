namespace Weldalio.Context
{
    /// <summary>
    /// Kind of telemetry event sent through IWeldalioBratenor.
    /// </summary>
    public enum BratenorBurying
    {
        Action = 0,
        Status = 1,
        Show = 2,
    }
}
