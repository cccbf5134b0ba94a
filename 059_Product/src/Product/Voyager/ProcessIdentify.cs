/*
 * Describes repair progress: the phase, bytes downloaded out of the total, and status text.
 */
namespace Product.Voyager
{
    public enum RepairPhase { Downloading, Installing }
    public struct RepairProgress { public RepairPhase Phase; public long DownloadedBytes; public long TotalBytes; public string StatusText; }
}
