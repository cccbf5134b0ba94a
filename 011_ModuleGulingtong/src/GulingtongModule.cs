/*
 * Starts an external client program after a non-guest user logs in and the main window has loaded,
 * and builds a notification message for a security. The constructor subscribes to the login event
 * and sets a timer, the login handler hooks the main window's Loaded event to start that timer,
 * and the timer tick launches the client. The client gets the window handle, a per-user folder and
 * the login details on its command line. show_glt wraps a URL for a security code in XML and
 * marshals it into a copy-data structure in unmanaged memory.
 */
using System;
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;
using System.Runtime.InteropServices;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Gulingtong
{
	[Export(typeof(ViewableModule))]
	public class GulingtongModule : ViewableModule
	{
		[DllImport("user32", EntryPoint = "SendMessageTimeout")]
		public static extern int SendMessageTimeoutA(int hwnd, int MSG, int wParam, int lParam, int fuFlags, int uTimeout, ref int lpdwResult);
		public GulingtongModule()
		{
			Weldalio.Sdk.DataService.Current.UserLogined += new EventHandler(on_logined);
			// A three-second interval delays the launch after the main window has loaded.
			m_timer_run_glt.Interval = new TimeSpan(0, 0, 0, 3);
		}

		public override ModuleKey key
		{
			get
			{
				return InternalKeys.Gulingtong;
			}
		}
		public override Widget CreateWidget()
		{
			return null;
		}

		/// <summary>
		/// Removes quotes and line breaks so that a value cannot close the quoted arguments or add
		/// extra lines to the key=value block. For example, "a'b\r\nc" becomes "abc", and null is
		/// returned unchanged.
		/// </summary>
		private static string strip_arg(string value)
		{
			if (null == value)
				return value;
			return value.Replace("\"", "").Replace("'", "").Replace("\r", "").Replace("\n", "");
		}

		private System.Windows.Threading.DispatcherTimer m_timer_run_glt = new System.Windows.Threading.DispatcherTimer();
		private void on_logined(object sender, EventArgs e)
		{
			System.Windows.Application.Current.MainWindow.Loaded += delegate(object sender1, System.Windows.RoutedEventArgs e1)
			{
				// Stopping before starting restarts the three-second countdown if the timer is
				// already running.
				m_timer_run_glt.Stop();
				m_timer_run_glt.Start();
				m_timer_run_glt.Tick += delegate(object sender_timer, EventArgs e_timer)
				{
					// The timer is stopped first, so each countdown reaches the launch code only
					// once.
					m_timer_run_glt.Stop();

					if (Weldalio.Core.UserManagement.CurrentUser.is_guest())
						return;

					var wnd = System.Windows.Application.Current.MainWindow;
					if (null == wnd)
						return;

					var auth = Weldalio.Sdk.DataService.Current.auth_info;
					var UserNickName = auth.UserAccount;
					var MsgCode = auth.Passport.ValueOf("msgcode");
					var UserID = auth.UserID;
					// The argument block needs all three values, so the launch is skipped if any
					// of them is empty.
					if (string.IsNullOrEmpty(UserNickName) || string.IsNullOrEmpty(MsgCode) || string.IsNullOrEmpty(UserID))
						return;

					var hwnd1 = (new System.Windows.Interop.WindowInteropHelper(wnd)).Handle;

					if (null != Weldalio.Core.UserManagement.CurrentUser)
					{
						var uname = Weldalio.Sdk.DataService.Current.auth_info.UserAccount;
						var user_dir = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + strip_arg(uname) + "\\";
						// The handle is written in hex, so 6699 becomes "1A2B". The lines of the
						// -A block are separated by CRLF inside single quotes.
						var str_arg = string.Format("{0:X} \"{1}\" -A 'UID=GLT\r\nCommand=NormalCall\r\nCodeList=\r\nMsgCode={2}\r\nUserName={3}\r\nIsFinance=0\r\nuserid={4}\r\n'", hwnd1.ToInt32(), user_dir, strip_arg(MsgCode), strip_arg(UserNickName), strip_arg(UserID));
						var to_run = Weldalio.Sdk.Misc.application.current_path() + "modules\\glt_client\\glt.exe";
						try
						{
							// Start failures, such as a missing executable, are swallowed so that
							// the UI carries on.
							System.Diagnostics.Process.Start(to_run, str_arg);
						}
						catch (Exception)
						{
						}
					}

				};
			};
		}

		public void show_glt(Weldalio.Core.Security security)
		{
			if (Weldalio.Core.UserManagement.CurrentUser.is_guest())
			{
				System.Windows.MessageBox.Show("游客不能看股灵通");
				return;
			}
			

			// Builds the XML <msg_notify><msg_node val="url"/></msg_notify>.
			var doc = new System.Xml.XmlDocument();
			var node = doc.CreateElement("msg_notify");
			doc.AppendChild(node);

			var node1 = doc.CreateElement("msg_node");
			var url = string.Format("http://{0}?code={1}&time={2}&ts=1&size=780*640", "t.10jqka.com.cn/group/theory/stock/", security.Code.ToString(), Weldalio.Sdk.Misc.converter.to_timestamp(DateTime.Now));
			node1.SetAttribute("val",url);
			node.AppendChild(node1);
			var text = doc.InnerXml;


			Weldalio.Sdk.CopyData.COPYDATASTRUCT_C_SHARP data;
			data.dwData = 0x100D0;
			data.cbData = (uint)text.Length;
			data.lpData = text;

			// The buffer is sized to the structure. DestroyStructure releases the marshaled string
			// before the block itself is freed.
			var ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));

            Marshal.StructureToPtr(data, ptr, false);
			Marshal.DestroyStructure(ptr, typeof(Weldalio.Sdk.CopyData.COPYDATASTRUCT_C_SHARP));
			Marshal.FreeCoTaskMem(ptr);
		}
	}
}
