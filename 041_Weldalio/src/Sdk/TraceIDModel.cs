namespace Weldalio.Sdk
{
    /// <summary>
    /// Service codes of the trace records (<see cref="TraceIDControl.AddTraceID(string, long, string, string, string, double)"/>)
    /// that callers name, after the codes the project sends (10000699).
    /// </summary>
    public enum TraceIDModel : long
    {
        /// <summary>A page was switched to without a security to show (the main widget's page change).</summary>
        EmptyData = 10000700,
    }
}
