using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A child process started by ProcessHelper.StartProcessNoInherit: its id and the handles
    /// CreateProcess gave, which SafeStopProcess ends and closes.
    /// </summary>
    public struct ChildProcessInfo
    {
        public int ProcessId { get; set; }

        public IntPtr ProcessHandle { get; set; }

        public IntPtr ThreadHandle { get; set; }
    }

    /// <summary>
    /// Starts and stops the helper processes TclawLifecycle runs (TClaw, StockData, the MCP server).
    /// A child starts without inheriting this program's handles, with
    /// its own environment block when one is given.
    /// </summary>
    public static class ProcessHelper
    {
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint CREATE_NO_WINDOW = 0x08000000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcess(string lpApplicationName, StringBuilder lpCommandLine, IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// True when a running process was started from this file (paths compared in full, ignoring
        /// case). Processes whose image cannot be read (other users, system ones) are skipped.
        /// </summary>
        public static Task<bool> IsProcessRunningByPathAsync(string path)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }
                string fullPath = Path.GetFullPath(path);
                string name = Path.GetFileNameWithoutExtension(fullPath);
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    using (process)
                    {
                        try
                        {
                            if (string.Equals(Path.GetFullPath(process.MainModule.FileName), fullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                        catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException || ex is NotSupportedException)
                        {
                        }
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// This program's environment with the given variables added or replaced, as the Unicode
        /// block CreateProcess takes (name=value entries sorted by name, each ending in a null, the
        /// block in another). StartProcessNoInherit frees it.
        /// </summary>
        public static nint BuildEnvironmentBlock(IDictionary<string, string> variables)
        {
            var all = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables())
            {
                all[(string)entry.Key] = (string)entry.Value;
            }
            if (variables != null)
            {
                foreach (var variable in variables)
                {
                    all[variable.Key] = variable.Value;
                }
            }
            var block = new StringBuilder();
            foreach (var variable in all)
            {
                block.Append(variable.Key).Append('=').Append(variable.Value).Append('\0');
            }
            block.Append('\0');
            return Marshal.StringToHGlobalUni(block.ToString());
        }

        /// <summary>
        /// Starts the file in the working directory without handing it this program's handles.
        /// With an environment block (from BuildEnvironmentBlock, freed here) the child gets that
        /// environment, with 0 it gets this program's. A failed start throws Win32Exception.
        /// </summary>
        public static ChildProcessInfo StartProcessNoInherit(string fileName, string arguments, string workingDirectory, nint environmentBlock)
        {
            try
            {
                var commandLine = new StringBuilder("\"" + fileName + "\"" + (string.IsNullOrEmpty(arguments) ? "" : " " + arguments));
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)) };
                uint flags = CREATE_NO_WINDOW | (environmentBlock != 0 ? CREATE_UNICODE_ENVIRONMENT : 0);
                if (!CreateProcess(fileName, commandLine, IntPtr.Zero, IntPtr.Zero, false, flags, environmentBlock,
                    string.IsNullOrEmpty(workingDirectory) ? null : workingDirectory, ref startupInfo, out PROCESS_INFORMATION info))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                return new ChildProcessInfo { ProcessId = info.dwProcessId, ProcessHandle = info.hProcess, ThreadHandle = info.hThread };
            }
            finally
            {
                if (environmentBlock != 0)
                {
                    Marshal.FreeHGlobal(environmentBlock);
                }
            }
        }

        /// <summary>
        /// Ends the child if it still runs and closes its handles; nothing for a child never
        /// started. Failures (already ended) are ignored.
        /// </summary>
        public static void SafeStopProcess(ChildProcessInfo? child)
        {
            if (child == null)
            {
                return;
            }
            ChildProcessInfo info = child.Value;
            try
            {
                if (info.ProcessHandle != IntPtr.Zero)
                {
                    TerminateProcess(info.ProcessHandle, 0);
                }
            }
            finally
            {
                if (info.ThreadHandle != IntPtr.Zero)
                {
                    CloseHandle(info.ThreadHandle);
                }
                if (info.ProcessHandle != IntPtr.Zero)
                {
                    CloseHandle(info.ProcessHandle);
                }
            }
        }
    }
}
