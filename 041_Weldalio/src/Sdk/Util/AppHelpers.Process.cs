using System;
using System.Diagnostics;
using System.Text;
using Weldalio.UI.Theming;

namespace Weldalio.Sdk.Util
{
	public partial class AppHelpers
	{
		/// <summary>
		/// The main window of the process with this id (as 092's CommonHelpers.HandleDuplicateExe
		/// takes it); zero when the process has none or is gone.
		/// </summary>
		private static IntPtr GetCurrentWindowHandle(uint processId)
		{
			try
			{
				using var process = Process.GetProcessById((int)processId);
				return process.MainWindowHandle;
			}
			catch (ArgumentException)
			{
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// The full path of the process's executable through QueryFullProcessImageName; empty when
		/// the process cannot be opened or queried.
		/// </summary>
		private static string GetExcuteablePathAboveVista(int processId)
		{
			var path = new StringBuilder(1024);
			IntPtr handle = WinApi.OpenProcess(WinApi.ProcessAccessFlags.AllAccess, false, processId);
			if (handle == IntPtr.Zero)
			{
				return string.Empty;
			}
			try
			{
				int capacity = path.Capacity;
				return WinApi.QueryFullProcessImageName(handle, 0, path, ref capacity) ? path.ToString() : string.Empty;
			}
			finally
			{
				WinApi.CloseHandle(handle);
			}
		}
	}
}
