/*
 * Builds the path users\internal\StockLink.ini under the application base directory once, in the
 * static constructor, and hands it out through GetStockLinkPath.
 */
using System;
using System.IO;

namespace Weldalio.Sdk.IniManager
{
    public static class StockLinkIniManager
    {
        static StockLinkIniManager()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            StockLinkPath = Path.Combine(baseDir, "users\\internal\\StockLink.ini");
        }

        private static string StockLinkPath { get; set; } = string.Empty;

        internal static string GetStockLinkPath()
        {
            return StockLinkPath;
        }
    }
}
