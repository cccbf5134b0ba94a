/*
 * Starts or signals an external updater launcher, and keeps a theme style XML file in step with
 * the current WPF theme. Init must run first, because it sets BaseDir, which every path here is
 * built from. Init then refreshes the style file and reads the launcher argument. It either
 * signals the launcher that started this process or starts the launcher in the background. The
 * style file is rebuilt when it is missing, unreadable or written for another theme; otherwise it
 * is only patched. StartLauncher and StartRollBack look for the launcher in BaseDir first, then in
 * UpdateWorking, and differ only in their arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.Sdk.Sylelia
{
    public partial class LauncherManager
    {
        private const string LAUNCHER_NAME = @"hexinlauncher.exe";
        private const string UPDATE_WORKING_DIR = @"UpdateWorking";
        /// <summary>
        /// Holds the value of the last launcher=... argument. It stays empty when there is none,
        /// which makes Init start the launcher.
        /// </summary>
        private static string _isLauncher = "";
        private const string USERS_INI = @"users.ini";
        [DllImport(@"kernel32.dll", EntryPoint = @"SetEvent")]
        private static extern bool SetEvent(IntPtr lpHandle);
        #region Properties
        public static string BaseDir
        {
            get;
            set;
        }

        #endregion
        public static void Init(string[] args)
        {
            // MainModule.FileName is the full path of the running executable, so BaseDir becomes
            // its folder. This must come before UpdateThemeStyle and StartLauncher, which use
            // BaseDir.
            BaseDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            UpdateThemeStyle();
            ProcessStartInfo(args);
            // Only the exact value 1 counts as started by the launcher. Any other value, or no
            // argument at all, starts the launcher instead.
            if (_isLauncher == @"1")
            {
                SetLauncherEvent();
            }
            else
            {
                // The task is not awaited, so Init returns while the launcher is found and started
                // on a pool thread.
                StartLauncher(false, false);
            }
        }

        /// <summary>
        /// Tells the updater that started this process (launcher=1) that the program is up: sets
        /// the named event it waits on, named after the updater (LAUNCHER_NAME); nothing when the
        /// event is not there.
        /// </summary>
        private static void SetLauncherEvent()
        {
            // EVENT_MODIFY_STATE is the Win32 access right that SetEvent needs on the handle.
            const uint EVENT_MODIFY_STATE = 0x0002;
            IntPtr handle = CommonHelpers.OpenEvent(EVENT_MODIFY_STATE, false, LAUNCHER_NAME);
            if (handle != IntPtr.Zero)
            {
                SetEvent(handle);
            }
        }

        public static void UpdateUserInfo(string userid)
        {
            if (string.IsNullOrEmpty(userid))
            {
                return;
            }
            try
            {
                // FileMode.Create truncates an existing file, so users.ini keeps only a [last]
                // section with one line, for example last_userid=12345.
                using (var fileStream = new FileStream(Path.Combine(BaseDir, USERS_INI), FileMode.Create, FileAccess.Write))
                {
                    using (var iniWriter = new StreamWriter(fileStream))
                    {
                        iniWriter.WriteLine(@"[last]");
                        var writeStr = "last_userid=" + userid;
                        iniWriter.Write(writeStr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside the try is reported to APM rather than rethrown, so callers
                // see no I/O exception from here.
                WidgetStatisticInfo apmInfo = new WidgetStatisticInfo { WidgetName = "NewUserRecommend", Business = "UpdateUserInfo" };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(apmInfo, ex);
            }
        }

        private static void ProcessStartInfo(string[] args)
        {
            if (args == null || args.Length < 1)
            {
                return;
            }

            foreach (var arg in args)
            {
                // Each argument is split at its first '='. Arguments without '=' are skipped.
                int idx = arg.IndexOf('=');
                if (idx < 0 || idx >= arg.Length)
                {
                    continue;
                }
                var key = arg.Substring(0, idx);
                // The length arg.Length - 1 - idx takes everything after the '='. For example,
                // launcher=1 gives idx 8, key "launcher" and value "1". A later launcher argument
                // overwrites an earlier one.
                var value = arg.Substring(idx + 1, arg.Length - 1 - idx);
                if (key == @"launcher")
                {
                    _isLauncher = value;
                }
            }
        }


        public static async Task StartLauncher(bool triggerByUser = false, bool restart = false)
        {
            await Task.Run(() =>
            {
                // The arguments are joined with single spaces. A user-triggered restart gives
                // mainexe=happExe.exe dpi_aware=true triggerByUser=1 action_type=2.
                var arg = new List<string>() { @"mainexe=happExe.exe", @"dpi_aware=true" };
                if (triggerByUser)
                {
                    arg.Add(@"triggerByUser=1");
                }
                if (restart)
                {
                    arg.Add(@"action_type=2");
                }
                var launcherPath = Path.Combine(BaseDir, LAUNCHER_NAME);
                // The copy in BaseDir wins. The UpdateWorking copy is tried only when that one is
                // absent. If neither exists, nothing starts and no error is raised.
                if (File.Exists(launcherPath))
                {
                    WeldalioFileHelper.StartLauncherWithParameter(launcherPath, String.Join(" ", arg));
                    return;
                }

                launcherPath = Path.Combine(BaseDir, UPDATE_WORKING_DIR, LAUNCHER_NAME);
                if (File.Exists(launcherPath))
                {
                    WeldalioFileHelper.StartLauncherWithParameter(launcherPath, String.Join(" ", arg));
                }
            });
        }
        /// <summary>
        /// 强制更新TitleBar的Style，保证WindowStyle.Style存在和可用
        /// </summary>
        public static void UpdateThemeStyle()
        {
            var strStyleFile = BaseDir + @"\SyleliaConfig\ThemeStyle.xml";
            var needGenerateStyle = true;
            try
            {
                var doc = new XmlDocument();
                if (File.Exists(strStyleFile))
                {
                    doc.Load(strStyleFile);
                    // The file is kept only when its root is Global and its theme attribute equals
                    // the current theme name. Any other root, a theme change or a load error makes
                    // it rebuild the whole file.
                    if (doc.DocumentElement != null && doc.DocumentElement.Name == @"Global" && doc.DocumentElement.GetAttribute(@"theme") == Theme.LastThemeName)
                    {
                        needGenerateStyle = false;
                    }
                }
            }
            catch (Exception exception)
            {
                needGenerateStyle = true;
                Logger.Info(string.Format(@"UpdateThemeStyle Error: {0}", exception), true);
            }
            if (needGenerateStyle)
            {
                GenerateStyle(strStyleFile);
            }
            else
            {
                // A matching file is still loaded and saved again, so the text_deep and
                // text_deeper styles get added to files that lack them.
                ModifyStyle(strStyleFile);
            }
        }

        private static void ModifyStyle(string strStyleFile)
        {
            if (!File.Exists(strStyleFile))
            {
                return;
            }
            try
            {
                var doc = new XmlDocument();
                doc.Load(strStyleFile);

                // This XPath is relative to the root: it finds a direct Style child whose id is
                // text_deep.
                var styleList = doc.DocumentElement.SelectSingleNode(@"Style[@id='text_deep']");
                if (styleList == null)
                {
                    var deepStyle = AppendStyleNode(doc, doc.DocumentElement, @"text_deep");
                    deepStyle.SetAttribute(@"textcolor", BrushKeys.C2);
                }

                styleList = doc.DocumentElement.SelectSingleNode(@"Style[@id='text_deeper']");
                if (styleList == null)
                {
                    var deepStyle = AppendStyleNode(doc, doc.DocumentElement, @"text_deeper");
                    deepStyle.SetAttribute(@"textcolor", BrushKeys.C2);
                }

                // The file is saved even when both styles were already there.
                doc.Save(strStyleFile);
            }
            catch (Exception exception)
            {
                Logger.Info(string.Format(@"ModifyStyle Error: {0}", exception), true);
                // If patching fails, for example the file cannot be parsed or saved, the whole
                // file is rebuilt for the current theme.
                GenerateStyle(strStyleFile);
            }

        }

        private static void GenerateStyle(string strStyleFile)
        {
            try
            {
                var doc = new XmlDocument();
                var docNode = doc.CreateXmlDeclaration(@"1.0", @"UTF-8", null);
                doc.AppendChild(docNode);
                var globalElement = doc.CreateElement(@"Global");
                // Records the theme name, so that the next UpdateThemeStyle can tell whether this
                // file matches the current theme.
                globalElement.SetAttribute(@"theme", Theme.LastThemeName);
                doc.AppendChild(globalElement);
                var colorKeys = new[] {
                    BrushKeys.C1, BrushKeys.C2, BrushKeys.C3, BrushKeys.C4,
                    BrushKeys.F1, BrushKeys.F2, BrushKeys.F3, BrushKeys.F4,
                    BrushKeys.L1, BrushKeys.L2, BrushKeys.L3, BrushKeys.L4,
                    BrushKeys.T1, BrushKeys.T2, BrushKeys.T3, BrushKeys.T4,
                    BrushKeys.Cyan6, BrushKeys.Gray9, BrushKeys.Gold6, BrushKeys.Green6, BrushKeys.Red5, BrushKeys.Red6, BrushKeys.Blue6
                };
                foreach (var keyName in colorKeys)
                {
                    var element = doc.CreateElement(@"Color");
                    element.SetAttribute(@"id", keyName);
                    // Only solid brushes are written. A key whose brush is not a SolidColorBrush
                    // gets no Color element.
                    if (Theme.Brushes[keyName] is SolidColorBrush brush)
                    {
                        // Colors are written as #AARRGGBB in two-digit hex, alpha first. For
                        // example, opaque pure red becomes #FFFF0000.
                        element.SetAttribute(@"value", string.Format(@"#{0:X2}{1:X2}{2:X2}{3:X2}", brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B));
                        globalElement.AppendChild(element);
                    }
                }

                // The style attributes take brush key names, the same names used as ids of the
                // Color elements above, not literal colors.
                CreateStyle(doc, globalElement);
                doc.Save(strStyleFile);
            }
            catch (Exception exception)
            {
                // Any failure is only logged and not rethrown, so Init carries on.
                Logger.Info(string.Format(@"GenerateStyle Error: {0}", exception), true);
            }

        }

        private static void CreateStyle(XmlDocument xmlDocument, XmlElement globalElement)
        {
            // window border
            var style = AppendStyleNode(xmlDocument, globalElement, @"window_background");
            style.SetAttribute("bkcolor", BrushKeys.F2);
            style.SetAttribute("bordercolor", BrushKeys.L3);

            // window titlebar
            style = AppendStyleNode(xmlDocument, globalElement, @"window_titlebar");
            style.SetAttribute(@"bkcolor", BrushKeys.F3);
            style.SetAttribute(@"padding", @"1,1,1,0");

            AppendTextStyle(xmlDocument, globalElement, @"window_titletext", @"textcolor", BrushKeys.C2);

            // window icon
            style = AppendStyleNode(xmlDocument, globalElement, @"window_icon");
            style.SetAttribute(@"width", @"24");
            style.SetAttribute(@"height", @"24");
            style.SetAttribute(@"padding", @"4,4");
            style.SetAttribute(@"bkimage", @"icon/weldalio.svg");

            // text_normal
            AppendTextStyle(xmlDocument, globalElement, @"text_normal", @"textcolor", BrushKeys.C2);
            AppendTextStyle(xmlDocument, globalElement, @"text_deep", @"textcolor", BrushKeys.C2);
            AppendTextStyle(xmlDocument, globalElement, @"text_deeper", @"textcolor", BrushKeys.C2);
            AppendTextStyle(xmlDocument, globalElement, @"text_green", @"textcolor", BrushKeys.Cyan6);
            AppendTextStyle(xmlDocument, globalElement, @"text_red", @"textcolor", BrushKeys.Red6);

            AppendTextStyle(xmlDocument, globalElement, @"line_split", @"bkcolor", BrushKeys.F2);

            // min button
            AppendBtnImageStyle(xmlDocument, globalElement, @"btn_min", @"image/minimize.svg", @"image/minimize_hover.svg", @"image/minimize_click.svg");

            // close button        
            AppendBtnImageStyle(xmlDocument, globalElement, @"btn_close", @"image/close_btn.svg", @"image/close_btn_hover.svg", @"image/close_btn_click.svg");

            // primary button
            AppendBtnColorStyle(xmlDocument, globalElement, @"btn_primary", BrushKeys.T2, BrushKeys.T3, BrushKeys.T2);

            // secondary button
            AppendBtnColorStyle(xmlDocument, globalElement, @"btn_secondary", BrushKeys.F3, BrushKeys.F4, BrushKeys.F3);

            // pure_text button
            style = AppendStyleNode(xmlDocument, globalElement, @"btn_pure_text");
            style.SetAttribute(@"textcolor", BrushKeys.C2);
            style.SetAttribute(@"hottextcolor", BrushKeys.C4);

            // icon
            AppendIconStyle(xmlDocument, globalElement, @"22", @"22", @"icon_ok", @"msgbox/ok.svg");
            AppendIconStyle(xmlDocument, globalElement, @"22", @"22", @"icon_info", @"msgbox/info.svg");
            AppendIconStyle(xmlDocument, globalElement, @"22", @"22", @"icon_warning", @"msgbox/warning.svg");
            AppendIconStyle(xmlDocument, globalElement, @"14", @"14", @"icon_warning_small", @"msgbox/warning.svg");
            AppendIconStyle(xmlDocument, globalElement, @"22", @"22", @"icon_error", @"msgbox/error.svg");

            // icon_run
            AppendTextStyle(xmlDocument, globalElement, @"icon_run_normal", @"bkcolor", BrushKeys.C2);
            AppendTextStyle(xmlDocument, globalElement, @"icon_run_success", @"bkcolor", BrushKeys.Cyan6);
            AppendTextStyle(xmlDocument, globalElement, @"icon_run_failed", @"bkcolor", BrushKeys.Red6);

            // progress bar
            style = AppendStyleNode(xmlDocument, globalElement, @"progress_bar");
            style.SetAttribute(@"bkcolor", BrushKeys.F3);
            style.SetAttribute(@"forecolor", BrushKeys.Blue6);

            // option button
            style = AppendStyleNode(xmlDocument, globalElement, @"option_normal");
            style.SetAttribute(@"bkcolor", BrushKeys.F2);
            style.SetAttribute(@"textcolor", BrushKeys.C2);
            style.SetAttribute(@"selectedtextcolor", BrushKeys.C4);

            // The option style uses one image for both normal and hot, and the click image for
            // both pushed and selected.
            style.SetAttribute(@"normalimage", "image/btn_more.svg");
            style.SetAttribute(@"hotimage", "image/btn_more.svg");
            style.SetAttribute(@"pushedimage", "image/btn_more_click.svg");
            style.SetAttribute(@"selectedimage", "image/btn_more_click.svg");

            // menu window
            style = AppendStyleNode(xmlDocument, globalElement, @"menu_normal");
            style.SetAttribute(@"inset", @"1,1,1,1");
            style.SetAttribute(@"bordersize", @"1");
            style.SetAttribute(@"bordercolor", BrushKeys.L3);
            style.SetAttribute(@"itemalign", @"center");

            style.SetAttribute(@"bkcolor", BrushKeys.F2);
            style.SetAttribute(@"itemtextcolor", BrushKeys.C2);
            style.SetAttribute(@"itemhotbkcolor", BrushKeys.T2);
            style.SetAttribute(@"itemhottextcolor", BrushKeys.C1);
            style.SetAttribute(@"itemselectedbkcolor", BrushKeys.T2);
            style.SetAttribute(@"itemselectedtextcolor", BrushKeys.C1);

            // vertical scroll bar
            style = AppendStyleNode(xmlDocument, globalElement, @"vscrollbar_normal");
            style.SetAttribute(@"width", @"7");
            style.SetAttribute(@"cursor", @"hand");
            style.SetAttribute(@"showbutton1", @"false");
            style.SetAttribute(@"showbutton2", @"false");
            // Each thumb image is a single attribute value that holds file='...' and corner='...'
            // together.
            style.SetAttribute(@"thumbnormalimage", @"file='image/vscrollbarbk_normal_white.svg' corner='0,4,0,4'");
            style.SetAttribute(@"thumbhotimage", @"file='image/vscrollbarbk_white.svg' corner='0,4,0,4'");
            style.SetAttribute(@"thumbpushedimage", @"file='image/vscrollbarbk_white.svg' corner='0,4,0,4'");
        }


        /// <summary>
        /// Every style helper goes through this method, so each style becomes a Style child of
        /// Global with an id. Duplicate ids are not checked here; ModifyStyle checks before calling
        /// it.
        /// </summary>
        private static XmlElement AppendStyleNode(XmlDocument xmlDocument, XmlElement globalElement, string id)
        {
            var node = xmlDocument.CreateElement(@"Style");
            node.SetAttribute(@"id", id);
            globalElement.AppendChild(node);
            return node;
        }

        private static void AppendBtnColorStyle(XmlDocument xmlDocument, XmlElement globalElement, string btnName,
           string bkColorKey, string hotBkColorKey, string pushedBkColorKey)
        {
            // Text colors are the same for every button: C2 when normal or pushed, and C1 when
            // hovered. Only the background keys vary per button.
            var node = AppendStyleNode(xmlDocument, globalElement, btnName);
            node.SetAttribute(@"bkcolor", bkColorKey);
            node.SetAttribute(@"textcolor", BrushKeys.C2);
            node.SetAttribute(@"hotbkcolor", hotBkColorKey);
            node.SetAttribute(@"hottextcolor", BrushKeys.C1);
            node.SetAttribute(@"pushedbkcolor", pushedBkColorKey);
            node.SetAttribute(@"pushedtextcolor", BrushKeys.C2);

            node.SetAttribute(@"borderround", "2,2");
        }

        private static void AppendBtnImageStyle(XmlDocument xmlDocument, XmlElement globalElement, string btnName,
           string normalImage, string hotImage, string pushedImage)
        {
            var node = AppendStyleNode(xmlDocument, globalElement, btnName);
            node.SetAttribute(@"normalimage", normalImage);
            node.SetAttribute(@"hotimage", hotImage);
            node.SetAttribute(@"pushedimage", pushedImage);

            node.SetAttribute(@"width", @"32");
            node.SetAttribute(@"height", @"32");
            node.SetAttribute(@"padding", @"0,0,0,0");

        }

        private static void AppendIconStyle(XmlDocument xmlDocument, XmlElement globalElement, string width, string height, string iconName, string bkImage)
        {
            var node = AppendStyleNode(xmlDocument, globalElement, iconName);
            node.SetAttribute(@"width", width);
            node.SetAttribute(@"height", height);
            node.SetAttribute(@"bkimage", bkImage);
        }

        private static void AppendTextStyle(XmlDocument xmlDocument, XmlElement globalElement, string elementName, string properyName, string properyValue)
        {
            var element = AppendStyleNode(xmlDocument, globalElement, elementName);
            element.SetAttribute(properyName, properyValue);
        }

        /// <summary>
        /// Uses the same launcher lookup as StartLauncher, but always passes triggerByUser=1 and
        /// action_type=1, whereas a restart through StartLauncher passes action_type=2.
        /// </summary>
        public static async Task StartRollBack()
        {
            await Task.Run(() =>
            {
                var arg = new List<string>() { @"mainexe=happExe.exe", @"dpi_aware=true", @"triggerByUser=1", @"action_type=1" };

                var launcherPath = Path.Combine(BaseDir, LAUNCHER_NAME);
                if (File.Exists(launcherPath))
                {
                    WeldalioFileHelper.StartLauncherWithParameter(launcherPath, String.Join(" ", arg));
                    return;
                }

                launcherPath = Path.Combine(BaseDir, UPDATE_WORKING_DIR, LAUNCHER_NAME);
                if (File.Exists(launcherPath))
                {
                    WeldalioFileHelper.StartLauncherWithParameter(launcherPath, String.Join(" ", arg));
                }
            });
        }
    }
}
