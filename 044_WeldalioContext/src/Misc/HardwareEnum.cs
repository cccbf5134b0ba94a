namespace Weldalio
{
    /// <summary>
    /// WMI classes that hardware queries read; each member's name is the WMI class name.
    /// </summary>
    public enum HardwareEnum
    {
        Win32_Processor,
        Win32_PhysicalMemory,
        Win32_VideoController,
        Win32_BaseBoard,
        Win32_OperatingSystem,
        Win32_TimeZone
    }
}
