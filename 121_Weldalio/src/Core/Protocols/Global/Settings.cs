namespace Weldalio.Core.Protocols.Global
{
    /// <summary>
    /// Settings the protocol layer stamps on its trace records.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Application id written into quote statistics; the host sets it at start.
        /// </summary>
        public static string CoreAppid { get; set; } = string.Empty;
    }
}
