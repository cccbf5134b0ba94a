namespace Weldalio.Sdk
{
    /// <summary>
    /// Load state of the trace control. NotOpen is separate from UnLoad.
    /// </summary>
    internal enum TraceControlWorkState
    {
        UnLoad = 0,
        Loading = 1,
        Loaded = 2,
        NotOpen = 3,
    }
}
