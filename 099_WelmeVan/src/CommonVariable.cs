using System.Diagnostics;

namespace WelmeVan
{
    /// <summary>
    /// What the watchdog's handlers share: the process of the watched application.
    /// </summary>
    public static class CommonVariable
    {
        public static Process AppProcess { get; set; }
    }
}
