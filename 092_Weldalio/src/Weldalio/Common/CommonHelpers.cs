/*
 * Static helpers for the WPF client: they open the feedback browser window, the add-securities
 * window, and the new-block and rename-block dialogs, and show the tip that the block limit is
 * reached. They also check for another running copy of the same executable and bring its window
 * forward. Other helpers load an image from a URI and copy an object field by field through
 * reflection. The methods share no state with each other, apart from the global managers they read
 * (token, URL templates, window registry).
 */
using CefSharp;
using Weldalio.Bratenor;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Jalsavan.Sdk;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
namespace Weldalio.Sdk
{
	/// <summary>
	/// The SDK's helpers for the shared dialogs, the single-instance check and reflection copy (the
	/// period lists and the shown note windows stand in 041's Helpers.Common.cs).
	/// </summary>
	public static partial class Helpers
	{
		[Localizable(false)]
		private const string new_register = "new_register";

		/// <summary>
		/// Builds a new 768x480 window centred on screen whose content is a Cef browser. The
		/// browser is given its URL only once it has loaded (BrowserControl_Loaded), and the window
		/// is returned already shown.
		/// </summary>
		public static WeldalioWindow ShowFeedbackWindow(Window ownerWindow = null)
		{
			WeldalioWindow weldalioWindow = new WeldalioWindow(true, false);
			weldalioWindow.EnableEscapeQuit();
			if (!weldalioWindow.IsVisible)
			{
				weldalioWindow.Owner = ownerWindow;
				weldalioWindow.Width = 768.0;
				weldalioWindow.Height = 480.0;
				weldalioWindow.Title = "反馈";
				CefWinformBrowser browserControl = new CefWinformBrowser();
				browserControl.Loaded += BrowserControl_Loaded;
				weldalioWindow.Content = browserControl;
				weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				weldalioWindow.Loaded += delegate
				{
					weldalioWindow.SetTitleContent("");
					weldalioWindow.MinimizeButton.Visibility = Visibility.Collapsed;
				};
				// Disposes the Cef browser and drops the reference when the window closes, so the
				// browser goes away with its window.
				weldalioWindow.Closed += delegate
				{
					browserControl?.CefDisposed();
					browserControl = null;
				};
				weldalioWindow.Show();
			}
			return weldalioWindow;
		}

		/// <summary>
		/// Fills the feedback URL template with {0} = the current token's user id and {1} = the
		/// executable version, then navigates the browser that raised Loaded.
		/// </summary>
		[Localizable(false)]
		private static void BrowserControl_Loaded(object sender, RoutedEventArgs e)
		{
			string id = NewProtocol.CurrentToken.UserId;
			string nowversion = ApplicationHelper.GetExeVersion();
			string url = string.Format(HttpManager.GetReplaceUrl(UrlType.sys_feedback_ys_share), id, nowversion);
			(sender as CefWinformBrowser).nagevite(url);
		}

		/// <summary>
		/// Any window already registered under titleKey is closed first, so there is one such
		/// window per key. The widget must implement IHeaderSet, IBlockStockSetable and
		/// IBlockSettable; otherwise the cast gives null and the call throws.
		/// </summary>
		public static WeldalioWindow ShowBlockStockAddSecuritesWindow(string titleKey, Window ParentWindow, IBlockStockChangeSetable iSet, Block block)
		{
			Window window = WindowsControlCenter.Instance.GetWindow(titleKey);
			if (window != null)
			{
				window.Close();
			}
			WeldalioWindow weldalioWindow = new WeldalioWindow(false, false)
			{
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				ResizeMode = ResizeMode.NoResize
			};
			weldalioWindow.SetTitleContentByKey(titleKey);
			Widget widget = ModuleHost.CreateWidget(WidgetKeys.BlockStockAddSecurities);
			(widget as IHeaderSet).ShowHeader();
			weldalioWindow.Content = widget;
			weldalioWindow.Owner = ParentWindow;
			weldalioWindow.SizeToContent = SizeToContent.WidthAndHeight;
			weldalioWindow.EnableEscapeQuit();
			weldalioWindow.EnableDragging();
			weldalioWindow.SetShowInTaskbar(false);
			weldalioWindow.HideCaptionBar();
			(widget as IBlockStockSetable).BlockManager = iSet;
			(widget as IBlockSettable).block = block;
			weldalioWindow.Show();
			return weldalioWindow;
		}

		/// <summary>
		/// Looks for another process with the same name (".vshost" stripped) whose image path
		/// equals this entry assembly's path; if several match, the last one wins. Returns true
		/// only when a copy was found and switching to its window did not throw. With no match, or
		/// when the switch throws, it returns false.
		/// </summary>
		public static bool HandleDuplicateExe()
		{
			Process process = null;
			Process currentProcess = Process.GetCurrentProcess();
			Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName.Replace(".vshost", string.Empty));
			// Forward slashes become backslashes so that the path can be compared with
			// GetExcutablePath's result. The comparison is an exact, case-sensitive string match.
			string text = Assembly.GetEntryAssembly().Location.Replace("/", "\\");
			IntPtr mainWindowHandle = default(IntPtr);
			Process[] array = processesByName;
			foreach (Process process2 in array)
			{
				if (process2.Id != currentProcess.Id && text == GetExcutablePath(process2))
				{
					process = process2;
					mainWindowHandle = process.MainWindowHandle;
					if (mainWindowHandle.ToInt32() == 0)
					{
						// When the other process reports no main window handle, a top-level window
						// titled with the product name is looked up instead.
						mainWindowHandle = new IntPtr(WinApi.FindWindow(null, ProductInfo.Current.ProductName));
					}
				}
			}
			if (process == null)
			{
				return false;
			}
			try
			{
				WinApi.SwitchToThisWindow(mainWindowHandle, blnRestore: true);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// On OS major version 6 and above, the path comes from QueryFullProcessImageName; below
		/// that, from MainModule. Any exception yields an empty string, which never equals the
		/// entry assembly path.
		/// </summary>
		public static string GetExcutablePath(Process process)
		{
			try
			{
				if (Environment.OSVersion.Version.Major >= 6)
				{
					return GetExcuteablePathAboveVista(process.Id);
				}
				return process.MainModule.FileName;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The buffer holds 1024 characters and capacity is passed by ref for the call to fill in.
		/// Empty is returned when the process cannot be opened or the query fails, and the handle
		/// is closed in finally on every path after it is opened.
		/// </summary>
		private static string GetExcuteablePathAboveVista(int processId)
		{
			StringBuilder stringBuilder = new StringBuilder(1024);
			IntPtr intPtr = WinApi.OpenProcess(WinApi.ProcessAccessFlags.AllAccess, bInheritHandle: false, processId);
			if (intPtr != IntPtr.Zero)
			{
				try
				{
					int capacity = stringBuilder.Capacity;
					if (WinApi.QueryFullProcessImageName(intPtr, 0, stringBuilder, ref capacity))
					{
						return stringBuilder.ToString();
					}
				}
				finally
				{
					WinApi.CloseHandle(intPtr);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// image_path must be an absolute URI; the Uri(string) constructor throws
		/// UriFormatException for a relative one.
		/// </summary>
		public static Image SetResImage(string image_path)
		{
			BitmapImage source = new BitmapImage(new Uri(image_path));
			return new Image
			{
				Source = source
			};
		}

		/// <summary>
		/// The new-block dialog: the name suggested (or the one given) and checked as the user types;
		/// the block made on OK, Blocks.bad when closed otherwise. The caller adds it to the list.
		/// </summary>
		public static Block ShowCreateNewBlockWindow(this Window parentWindow, string blockName = null)
		{
			// An empty or null name uses the control's default constructor; otherwise the given
			// name is passed in.
			var ctrl = string.IsNullOrEmpty(blockName) ? new CreateNewBlockCtrl() : new CreateNewBlockCtrl(blockName);
			ctrl.ReNameWindow.Owner = parentWindow;
			return ctrl.ReNameWindow.ShowDialog() == Weldalio.UI.StandardWindows.StandardDialogResult.Yes ? ctrl.Block : Blocks.bad;
		}

		/// <summary>The tip that no more blocks can be made (the block list is at its limit).</summary>
		public static void ShowMaxBlockTip(this Window parentWindow)
		{
			// OK-only modal tip: the left button is collapsed and the box is shown as a 322x170
			// window centred on parentWindow.
			NotifyBox box = new NotifyBox { Mode = NotifyType.Ok };
			box.MessageContent.Text = "板块池板块数量已经到达上限";
			box.LeftButton.Visibility = Visibility.Collapsed;
			box.MakeNotifyWindow(box, 322, 170, WindowStartupLocation.CenterOwner, parentWindow, "提示").ShowDialog();
		}

		/// <summary>
		/// The rename dialog of a block (RenameBlockCtrl saves the new name on OK): the renamed block,
		/// Blocks.bad when closed otherwise.
		/// </summary>
		public static Block ShowRenameBlockWindow(Window parentWindow, Block block)
		{
			RenameBlockCtrl renameBlockCtrl = new RenameBlockCtrl(block);
			renameBlockCtrl.ReNameWindow.Owner = parentWindow;
			return renameBlockCtrl.ReNameWindow.ShowDialog() == Weldalio.UI.StandardWindows.StandardDialogResult.Yes ? renameBlockCtrl.Block : Blocks.bad;
		}

		/// <summary>
		/// 默认的对象深度拷贝，core.datamodel等导出类型的深拷贝可以调用这个
		/// </summary>
		public static T DeepCopy<T>(T source)
		{
			// Null, strings, value types and anything implementing IList (arrays included) come
			// back as the same reference, so a copy shares its lists with the source. For example,
			// an object with an int, a string, a List and a nested class field gets the int copied
			// by value, the string and List shared, and the nested object copied by recursion.
			if (source == null)
			{
				return source;
			}
			if (source is string)
			{
				return source;
			}
			if (source.GetType().IsValueType)
			{
				return source;
			}
			if (source is IList)
			{
				return source;
			}
			// Needs a public parameterless constructor on the runtime type; only instance fields
			// are copied.
			object obj = Activator.CreateInstance(source.GetType());
			// Finds the fields declared on the runtime type plus inherited public and protected
			// ones; private fields of base types are not returned by this lookup.
			FieldInfo[] fields = source.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			foreach (FieldInfo fieldInfo in fields)
			{
				try
				{
					// Each field is copied by recursion. A failure is logged, and that field keeps
					// whatever the constructor set.
					fieldInfo.SetValue(obj, DeepCopy(fieldInfo.GetValue(source)));
				}
				catch (Exception ex)
				{
					LogHelper.Quote.LogError("深拷贝对象失败！\r\n" + ex.ToString());
				}
			}
			return (T)obj;
		}
	}
}
