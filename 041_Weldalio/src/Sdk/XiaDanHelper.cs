using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The trading clients (下单 programs) that announced their windows to the terminal: each
    /// announcement (CopyDataHwnd) adds the program's name and window handle, and its login marks
    /// it logged in. Xiadan is the broker's trading client.
    /// </summary>
    public static class XiaDanHelper
    {
        public const string xidanName = "Xiadan";

        public static List<hwndLoginClass> list_hWndLogin = new List<hwndLoginClass>();

        /// <summary>The window handle of the first announced client of that name; -1 when none is.</summary>
        public static int GetFirstHandle(string exeName)
        {
            return list_hWndLogin.FirstOrDefault(login => login.ExeName == exeName)?.handle ?? -1;
        }

        /// <summary>The file version of the trading client beside the program; empty when it is not there.</summary>
        public static string GetXiaDanVersion()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xidanName + ".exe");
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty : string.Empty;
        }

        public class hwndLoginClass
        {
            public string ExeName { get; set; }
            public int handle { get; set; }
            public bool is_login { get; set; }
        }
    }
}
