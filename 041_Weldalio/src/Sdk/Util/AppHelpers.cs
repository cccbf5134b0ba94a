/*
 * Keeps a single running copy of the desktop app and restarts it when asked. At startup, the first
 * argument with the weldalio scheme is stored. A second copy forwards that argument over a named
 * pipe, whose name comes from a hash of the executable path. The running copy's background loop
 * reads the length-prefixed UTF-8 message and passes it to a callback. Other helpers bring an
 * existing window forward, restart through cmd, a sibling launcher or hstart, and build an
 * environment string for feedback. SetStartupArguments must run before the Has, TryForward and
 * Dispatch members, which read the value it stores.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI.Theming;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace Weldalio.Sdk.Util
{
	using Process = System.Diagnostics.Process;
	using Application = System.Windows.Application;

	public partial class AppHelpers
	{
		private const string UrlProtocolScheme = "weldalio";
		/// <summary>
		/// Both the sender and the receiver reject messages longer than 32768 bytes.
		/// </summary>
		private const int MaxUrlProtocolBytes = 32 * 1024;
		/// <summary>
		/// Written only by SetStartupArguments; stays null until then, so the members that read it
		/// treat the argument as absent.
		/// </summary>
		private static string _startupUrlProtocolArgument;
		/// <summary>
		/// A 0/1 flag, flipped with Interlocked.Exchange so the server loop is started at most once
		/// per process.
		/// </summary>
		private static int _urlProtocolServerStarted;
		private AppHelpers() { }

		public static void SetStartupArguments(string[] args)
		{
			// Reset first, so a later call whose arguments contain no matching URL clears an
			// earlier value.
			_startupUrlProtocolArgument = null;
			if (args == null) return;
			// Only the first argument using the weldalio scheme is kept; later ones are ignored.
			foreach (var arg in args)
			{
				if (!IsUrlProtocolArgument(arg)) continue;
				_startupUrlProtocolArgument = arg;
				return;
			}
		}

		/// <summary>
		/// An empty or whitespace-only value counts as absent, the same as null.
		/// </summary>
		public static bool HasStartupUrlProtocolArgument => !string.IsNullOrWhiteSpace(_startupUrlProtocolArgument);

		public static void StartUrlProtocolServer(Action<string> onActivated)
		{
			// A null callback returns before the flag is exchanged, so a later call with a real
			// callback can still start the server. Exchange returns the old value, so only the
			// first caller sees 0.
			if (onActivated == null || Interlocked.Exchange(ref _urlProtocolServerStarted, 1) == 1) return;
			var pipeName = GetUrlProtocolPipeName();
			Task.Run(async () =>
			{
				// Each pass creates a fresh single-instance server, serves one client, and
				// disposes it through the using declarations before looping.
				while (true)
				{
					try
					{
						// Max one server instance, so a second copy connecting while this one is
						// busy waits or times out on its own Connect. The access rule for the current
						// user alone keeps other users' processes off this pipe.
						var security = new System.IO.Pipes.PipeSecurity();
						security.AddAccessRule(new System.IO.Pipes.PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, System.IO.Pipes.PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
						// The instance count is 1; the two zeros leave the in and out buffer sizes
						// to the system.
						using var server = new NamedPipeServerStream(
							pipeName,
							PipeDirection.In,
							1,
							PipeTransmissionMode.Byte,
							PipeOptions.Asynchronous, 0, 0, security);
						await server.WaitForConnectionAsync().ConfigureAwait(false);
						// leaveOpen is true because the server stream is disposed by its own using
						// declaration.
						using var reader = new BinaryReader(server, Encoding.UTF8, true);
						var length = reader.ReadInt32();
						// A zero, negative or over-limit length drops the connection: continue
						// disposes the server and waits for the next client.
						if (length <= 0 || length > MaxUrlProtocolBytes) continue;
						var bytes = reader.ReadBytes(length);
						// ReadBytes returns fewer bytes when the client closes early, so a
						// truncated message is discarded.
						if (bytes.Length != length) continue;
						var activation = Encoding.UTF8.GetString(bytes);
						// The scheme is checked again because any process of this user can write
						// to the pipe. The callback runs on a thread-pool thread, so callbacks
						// that touch WPF objects must marshal to the dispatcher.
						if (IsUrlProtocolArgument(activation)) onActivated(activation);
					}
					catch (Exception ex)
					{
						// Exceptions from the pipe and from the callback are logged here. The 200
						// ms delay keeps a repeating failure from spinning the loop.
						Logger.Error($"Url protocol pipe server error: {ex}", true);
						await Task.Delay(200).ConfigureAwait(false);
					}
				}
			});
		}
		
		/// <summary>
		/// Returns true only when the whole message was written. It returns false when there is no
		/// startup URL, when the message is over the limit, when no server accepts within the
		/// timeout, or on any I/O error.
		/// </summary>
		public static bool TryForwardUrlProtocolActivation(int timeoutMilliseconds = 2000)
		{
			if (!HasStartupUrlProtocolArgument) return false;
			try
			{
				var bytes = Encoding.UTF8.GetBytes(_startupUrlProtocolArgument);
				if (bytes.Length == 0 || bytes.Length > MaxUrlProtocolBytes) return false;
				using var client = new NamedPipeClientStream(".", GetUrlProtocolPipeName(), PipeDirection.Out, PipeOptions.None);
				// If no server connects in time, Connect throws a TimeoutException, which the
				// catch below turns into false.
				client.Connect(timeoutMilliseconds);
				using var writer = new BinaryWriter(client, Encoding.UTF8, true);
				// BinaryWriter.Write(int) writes 4 little-endian bytes, which matches ReadInt32 on
				// the server side.
				writer.Write(bytes.Length);
				writer.Write(bytes);
				writer.Flush();
				return true;
			}
			catch (Exception ex)
			{
				Logger.Error($"Forward url protocol activation failed: {ex}", true);
				return false;
			}
		}

		/// <summary>
		/// Runs the callback synchronously on the caller's thread with the stored startup URL; does
		/// nothing when either one is missing.
		/// </summary>
		public static void DispatchStartupUrlProtocolActivation(Action<string> onActivated)
		{
			if (HasStartupUrlProtocolArgument && onActivated != null)
			{
				onActivated(_startupUrlProtocolArgument);
			}
		}

		private static bool IsUrlProtocolArgument(string value)
		{
			return Uri.TryCreate(value, UriKind.Absolute, out var uri) &&
				   string.Equals(uri.Scheme, UrlProtocolScheme, StringComparison.OrdinalIgnoreCase);
		}

		private static string GetUrlProtocolPipeName()
		{
			// Falls back from the process module path to the entry assembly location, then to the
			// base directory.
			var exePath = Process.GetCurrentProcess().MainModule?.FileName
				?? Assembly.GetEntryAssembly()?.Location
				?? AppDomain.CurrentDomain.BaseDirectory;
			// Uppercasing makes paths that differ only in letter case share one pipe; copies
			// started from different folders get different pipes.
			var fullPath = Path.GetFullPath(exePath).ToUpperInvariant();
			using var sha256 = SHA256.Create();
			// SHA-256 gives 64 hex characters; the first 24 (96 bits) go into the pipe name.
			var hash = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(fullPath))).Replace("-", string.Empty);
			return $"Weldalio.UrlProtocol.{hash.Substring(0, 24)}";
		}

		/// <summary>
		/// Looks for another process with the same name and the same executable path, then shows
		/// and focuses its window. Returns true if one was found and the window calls did not
		/// throw.
		/// </summary>
		public static bool HandleDuplicateExe()
		{
			Process instance = null;
			var currentProcess = Process.GetCurrentProcess();
			// The ".vshost" suffix is stripped so the name search also matches processes of the
			// same name without it.
			var processes = Process.GetProcessesByName(currentProcess.ProcessName.Replace(".vshost", String.Empty));
			var currentProcessFilePath = Process.GetCurrentProcess().MainModule.FileName;
			var currentWndHandle = new IntPtr();
			foreach (var p in processes)
			{
				// GetExcutablePath returns an empty string on failure, which never equals the
				// current path, so such processes are skipped. If several processes match, the
				// last one found wins.
				if (p.Id != currentProcess.Id && currentProcessFilePath == GetExcutablePath(p))
				{
					instance = p;
					currentWndHandle = GetCurrentWindowHandle((uint)p.Id);
					// When no window is found for that process id, it falls back to a top-level
					// window titled with the product display name.
					if (currentWndHandle.ToInt32() == 0)
					{
						currentWndHandle = new IntPtr(WinApi.FindWindow(null, ModuleHost.Product.DisplayName));
					}
				}
			}
			if (instance == null) return false;
			try
			{
				// 1 is SW_SHOWNORMAL, which restores a minimized window before it is switched to.
				WinApi.ShowWindow(currentWndHandle, 1);
				WinApi.SwitchToThisWindow(currentWndHandle, true);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static string GetExcutablePath(Process process)
		{
			try
			{
				// On Windows versions with major version 6 or above, the Vista helper is used. Any
				// exception yields an empty string.
				var ret = (Environment.OSVersion.Version.Major >= 6) ? GetExcuteablePathAboveVista(process.Id) : process.MainModule.FileName;
				return ret;
			}
			catch
			{
				return String.Empty;
			}
		}

		public static void RestartSelf()
		{
			// cmd pings localhost twice, about a one-second pause, and only then starts the entry
			// assembly. This gives the current process time to shut down first.
			var pse = new ProcessStartInfo()
			{
				Arguments = "/C ping 127.0.0.1 -n 2 && \"" + Assembly.GetEntryAssembly().Location + "\"",
				WindowStyle = ProcessWindowStyle.Hidden,
				CreateNoWindow = true,
				FileName = "cmd.exe"
			};
			Process.Start(pse);
			Application.Current.Shutdown();
		}

		/// <summary>
		/// 获取exe的版本号
		/// </summary>
		/// <returns>exe的版本号</returns>
		public static string GetExeVersion()
		{
			// Reads ProductVersion from the file's version resource of the entry assembly; it can
			// be null when the resource lacks it.
			return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
		}

		/// <summary>
		/// Does nothing when FindLauncher returns null. Otherwise the restart is queued on the UI
		/// dispatcher without waiting.
		/// </summary>
		public static void NotifyRestart(bool AutoLogin)
		{
			var launcher = FindLauncher();
			if (launcher == null) return;
			Application.Current?.Dispatcher?.BeginInvoke(new Action(() => RestartThroughLauncher(launcher, AutoLogin,
				Application.Current.Dispatcher)));
		}

		// 找兄弟 happ.exe:和当前进程路径不同才算 launcher 拉起的子实例。
		private static string FindLauncher()
		{
			var baseDir = AppDomain.CurrentDomain.BaseDirectory;
			var launcher = Path.Combine(baseDir, "happ.exe");
			var selfPath = Process.GetCurrentProcess().MainModule?.FileName;
			if (string.IsNullOrEmpty(selfPath) || !File.Exists(launcher)
				|| string.Equals(Path.GetFullPath(selfPath), Path.GetFullPath(launcher), StringComparison.OrdinalIgnoreCase))
				return null;
			return launcher;
		}

		// 退出前 spawn launcher(--hl-wait-pid 让它等旧实例退光),再走统一的关闭流程。
		private static async void RestartThroughLauncher(string launcher, bool autoLogin, System.Windows.Threading.Dispatcher dispatcher)
		{
			// Stores the auto-login choice before anything starts shutting down.
			LoginManager.instance.SetAutoValue(autoLogin);

			var myPid = Process.GetCurrentProcess().Id;
			// The launcher is started from the Exit handler, so it runs only once the app actually
			// exits, and it receives this pid to wait on.
			Application.Current.Exit += (_, _) => StartLauncher(launcher, myPid);

			if (PrimaryModeRuntime.IsLumiChild)
			{
				// If the exit is confirmed, the method returns without calling Shutdown. The Exit
				// handler stays registered, so the launcher starts whenever the app exits.
				var confirmed = await PrimaryModeRuntime.Current.ConfirmLifecycleAsync("exit");
				if (confirmed)
				{
					return;
				}
			}

			await dispatcher.InvokeAsync(() => Application.Current.Shutdown());
		}

		private static void StartLauncher(string launcher, int pid)
		{
			try
			{
				var psi = new ProcessStartInfo(launcher)
				{
					UseShellExecute = false,
					WorkingDirectory = Path.GetDirectoryName(launcher)
				};
				// The arguments are the wait pid first, then this process's own arguments,
				// skipping the executable path at index 0 and "--lumi-primary".
				var arguments = new System.Collections.Generic.List<string> { "--hl-wait-pid=" + pid };
				var args = Environment.GetCommandLineArgs();
				for (var i = 1; i < args.Length; i++)
				{
					if (args[i] == "--lumi-primary") continue;
					arguments.Add(args[i]);
				}
				// net48 has no ArgumentList: each argument is quoted into the command line.
				psi.Arguments = string.Join(" ", arguments.ConvertAll(a => "\"" + a.Replace("\"", "\\\"") + "\""));
				// Environment edits need UseShellExecute set to false. The removal affects only
				// the child's environment block.
				psi.Environment.Remove("WELDALIO_LAUNCHER_LUMI_FAILED");
				// The process handle is released at once; the launcher is not awaited.
				Process.Start(psi)?.Dispose();
			}
			catch (Exception ex)
			{
				Logger.Error("[restart] starting " + launcher + " failed: " + ex.Message, true);
			}
		}

		public static void ReStart(string RootDir)
		{
			// Path.Combine with a single argument just returns the concatenated string. When
			// hstart.exe is missing, nothing happens and the app keeps running.
			var hstart = Path.Combine(RootDir + "\\hstart.exe");
			if (File.Exists(hstart))
			{
				// A show command of 0 is SW_HIDE.
				WinApi.WinExec("\"" + hstart + "\"", 0);
				Application.Current.Shutdown();
			}
		}

		/// <summary>
		/// 获取当前分辨率   --宽*高
		/// </summary>
		/// <param name="SplitChar">可选的分隔符，默认为*</param>
		/// <returns>宽*高</returns>
		public static string GetCurrentResolution(string SplitChar = "*")
		{
			// Returns width, separator and height, such as "1920*1080", or "Error" if reading the
			// screen throws.
			var ret = "Error";
			try
			{
				var height = Screen.PrimaryScreen.Bounds.Height;
				var width = Screen.PrimaryScreen.Bounds.Width;
				ret = width.ToString() + SplitChar + height.ToString();
			}
			catch { }
			return ret;
		}


		public static string GetFeedbackSpecialInfo()
		{
			string ulr = "";
			IDataSession session = null;
			if (NewProtocol.DataCenter.IsV2Overwritten)
			{
				// When V2 is overwritten, only the session tagged "v2 默认服务" is reported, and only
				// if it has a connected endpoint.
				session = NewProtocol.DataCenter.FindSessionByTags("v2 默认服务");
				if (session != null && session.ConnectedEndPoint != null)
				{
					string ip = "--", port = "--";
					ip = session.ConnectedEndPoint.Address.ToString();
					port = session.ConnectedEndPoint.Port.ToString();
					ulr += ip + ":" + port + "]";
				}
			}
			else
			{
				foreach (var group in NewProtocol.DataCenter.ServerGroupsV2)
				{
					var tags = String.Join(",", group.ServiceTags);
					session = NewProtocol.DataCenter.FindSessionByTags(tags);
					string ip = "--", port = "--";
					if (session != null && session.ConnectedEndPoint != null)
					{
						ip = session.ConnectedEndPoint.Address.ToString();
						port = session.ConnectedEndPoint.Port.ToString();
					}
					ulr += "[" + tags + "-" + ip + ":" + port + "]";
				}
				foreach (var group in NewProtocol.DataCenter.ServerGroupsV3)
				{
					var tags = String.Join(",", group.ServiceTags);
					session = NewProtocol.DataCenter.FindSessionByTags(tags);
					string ip = "--", port = "--";
					if (session != null && session.ConnectedEndPoint != null)
					{
						ip = session.ConnectedEndPoint.Address.ToString();
						port = session.ConnectedEndPoint.Port.ToString();
					}
					ulr += "[" + tags + "-" + ip + ":" + port + "]";
				}
			}
			// The fields are joined as key=value pairs with semicolons and wrapped in @ markers.
			var envInfo = String.Format("@ServerAddress={0};SystemName={1};WholeWindowsVersion={2};XiaDanVersion={3};DPI={4};Resolution={5}@",
				ulr, SystemInfosHelper.GetWindowsVersionName(),
				SystemInfosHelper.GetWholeWindowsVersion(),
				XiaDanHelper.GetXiaDanVersion(),
				Weldalio.Util.OS.dpi_scale,
				GetCurrentResolution());
			return envInfo;
		}

		private static string GetWindowText(IntPtr hwnd)
		{
			// The capacity is the text length plus one, to leave room for the terminating null.
			var sb = new StringBuilder(WinApi.GetWindowTextLength(hwnd) + 1);
			WinApi.GetWindowText(hwnd, sb, sb.Capacity);
			return sb.ToString();
		}

		/// <summary>
		/// Maps a process id to the window handle that EnumWindowsProc records for it.
		/// </summary>
		private static System.Collections.Hashtable processWnd = new System.Collections.Hashtable();

		/// <summary>
		/// EnumWindows callback: looks for a top-level window titled with the product name or the
		/// login caption that belongs to the process id passed in lParam.
		/// </summary>
		private static bool EnumWindowsProc(IntPtr hwnd, uint lParam)
		{
			uint pid = 0;
			if (WinApi.GetParent(hwnd) == IntPtr.Zero && WinApi.IsWindow(hwnd))
			{
				var strTitle = GetWindowText(hwnd);
				if (strTitle == ModuleHost.Product.DisplayName || strTitle == Weldalio.UI.Theme.Strings["LoginBoxWidget.Login"])
				{
					WinApi.GetWindowThreadProcessId(hwnd, out pid);
					if (pid == lParam)
					{
						processWnd.Add(pid, hwnd);
						// Returning false stops enumeration and makes EnumWindows report failure.
						// Clearing the last error lets the caller tell this deliberate stop from a
						// real error.
						WinApi.SetLastError(0);
						return false;
					}
				}
			}
			return true;
		}
		private const int WS_SHOWNORMAL = 1;
	}
}
