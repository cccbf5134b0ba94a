/*
 * Keeps the app in step with an external launcher executable and writes the files it shares with
 * it. Init first parses the "key=value" start-up arguments into the static _isLauncher flag. It
 * then either signals the launcher or starts the launcher process, and in both cases refreshes
 * ThemeStyle.xml under the SyleliaConfig folder. The theme file is patched in place when its
 * Global root already carries the current theme name, and is rebuilt from the theme's brushes
 * otherwise; a failed patch falls back to a rebuild. UpdateUserInfo and CheckUpdate are separate
 * entry points that write users.ini and start the launcher as a user-triggered update.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Weldalio.Sdk.Internals;
using Weldalio.UI;
using Weldalio.Util;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Weldalio.Sdk 处理launcher启动DataSrvEnv进入的消息
    /// </summary>
    public partial class LauncherManager
    {
        /// <summary>
        /// The ANSI ("A") entry point is bound, so any lpName passed in is marshalled as an ANSI
        /// string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CreateEventA")]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetEvent")]
        private static extern bool SetEvent(IntPtr lpHandle);

        /// <summary>
        /// Resolved against ApplicationHelper.BaseDirectory in StartLauncher, and the process is
        /// started only if the file exists there.
        /// </summary>
        private const string LAUNCHER_NAME = "hexinlauncher.exe";
        private static string _isLauncher = "";      // 管理者 == 1 流出身份 == 0

        private const string UPDATE_WORKING_DIR = "UpdateWorking";        // Launch目录
        /// <summary>
        /// Folder under the base directory that holds both users.ini and ThemeStyle.xml; neither
        /// writer in this class creates it.
        /// </summary>
        private const string SRECONFIG_DIR = "SyleliaConfig";                 // SyleliaConfig保存配置和样式的目录
        private const string USERS_INI = "users.ini";

        /// <summary>
        /// 处理launcher注入的消息
        /// </summary>
        public static void Init(string[] args)
        {
            // Must run first, because it sets _isLauncher, which the branch below reads. With no
            // "launcher=" argument the flag stays empty and the else branch runs.
            _processStartInfo(args);
            if (_isLauncher == "1")	// 管理者
            {
                SetLauncherEvent();
            }
            else
            {
                // Any value other than exactly "1", including empty or "0", lands here. The
                // returned task is not awaited, so Init goes on to the theme update while the
                // launcher starts on a pool thread.
                StartLauncher(false, "0");
            }
            // Runs on both branches, after the launcher handling.
            UpdateThemeStyle();
        }

        /// <summary>
        /// 将原来抓到的userid写入到users.ini
        /// </summary>
        /// <param name="userid"></param>
        public static void UpdateUserInfo(string userid)
        {
            // A null or empty id leaves any existing users.ini untouched.
            if (string.IsNullOrEmpty(userid))
                return;
            try
            {
                // This assumes the SyleliaConfig folder already exists; if it does not, the FileStream
                // throws and the failure is only logged.
                string strWritePath = Path.Combine(ApplicationHelper.BaseDirectory, SRECONFIG_DIR, USERS_INI);

                // FileMode.Create truncates an existing file, so only the latest id is kept.
                using (FileStream fs = new FileStream(strWritePath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fs))
                    {
                        streamWriter.WriteLine("[last]");

                        string content = "last_userid=" + userid;
                        // Write is used rather than WriteLine, so the file ends without a trailing
                        // newline. For "abc" the content is "[last]", a newline, then
                        // "last_userid=abc".
                        streamWriter.Write(content);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(UpdateUserInfo), "");
            }
        }

        /// <summary>
        /// 启动launcher
        /// </summary>
        /// <param name="triggerByUser"></param>
        /// <param name="actionType"></param>
        public static async Task StartLauncher(bool triggerByUser = false, string actionType = "0")
        {
            try
            {
                // The file check and the process start run on a thread-pool thread. An exception
                // thrown there resurfaces at this await and is caught below.
                await Task.Run(() =>
                {
                    // The arguments are joined with single spaces. With triggerByUser=true and
                    // actionType "0", the result is "mainexe=happ.exe action_type=0
                    // triggerByUser=1". Values are not quoted, so an actionType containing spaces
                    // becomes separate arguments.
                    var argvs = new List<string>() { "mainexe=happ.exe", "action_type=" + actionType };
                    if (triggerByUser)
                        argvs.Add("triggerByUser=1");

                    string strLauncherName = Path.Combine(ApplicationHelper.BaseDirectory, LAUNCHER_NAME);
                    // A missing launcher is skipped silently, and nothing is logged.
                    if (File.Exists(strLauncherName))
                        System.Diagnostics.Process.Start(strLauncherName, string.Join(" ", argvs));
                });
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the returned task completes without a
                // fault.
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(StartLauncher), "");
            }
        }

        /// <summary>
        /// 更新CefClient.exe皮肤配置文件
        /// </summary>
        public static void UpdateThemeStyle()
        {
            string strStyleFile = Path.Combine(ApplicationHelper.BaseDirectory, SRECONFIG_DIR, "ThemeStyle.xml");

            // xml没有解析成功则需要重新生成
            // Global上的theme与当前的不一致也需要重新生成
            bool needRecreate = true;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // A missing file leaves needRecreate true, so a fresh file is generated.
                if (File.Exists(strStyleFile))
                {
                    xmlDocument.Load(strStyleFile);
                    string themeName = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName);

                    // Patching is chosen only when the root is a Global element whose theme
                    // attribute equals the current theme name. GetAttribute returns an empty
                    // string for a missing attribute, so a file without it is rebuilt.
                    if (xmlDocument.DocumentElement != null && xmlDocument.DocumentElement.Name == "Global"
                        && xmlDocument.DocumentElement.GetAttribute("theme") == themeName)
                        needRecreate = false;
                }
            }
            catch (System.Exception ex)
            {
                // A load or parse error, such as malformed XML or a file that cannot be read,
                // forces a full rebuild.
                needRecreate = true;
                APMLogger.AddQuoteExceptionAndLocal(ex, "LauncherManager.UpdateThemeStyle", "");
            }

            // 只需要修订，增加几项
            if (needRecreate == false)
            {
                // ModifyStyle reloads the file itself and only appends missing Style nodes, so
                // existing Color and Style entries stay as they are.
                ModifyStyle(strStyleFile);
            }
            else
                GenerateStyle(strStyleFile);
        }

        /// <summary>
        /// 检测启动升级流程
        /// </summary>
        public static void CheckUpdate()
        {
            // Chart configuration is saved first, synchronously, so it is on disk before the
            // launcher process is started.
            DoBeforeUpdate();
            // Marks the start as user-triggered. The task is not awaited, and its errors are
            // logged inside StartLauncher.
            StartLauncher(true, "0");
        }

        #region private method
        /// <summary>
        /// 获取封皮中的启动项
        /// </summary>
        /// <param name="args">启动项参数[]</param>
        private static void _processStartInfo(string[] args)
        {
            // Null or empty args leave _isLauncher at its previous value.
            if (args == null || args.Length < 1)
                return;

            foreach (string item in args)
            {
                // Items without '=' give -1 and are skipped. Only the first '=' splits an item, so
                // "a=b=c" gives key "a" and value "b=c".
                int index = item.IndexOf('=');
                if (index >= 0 && index < item.Length)
                {
                    string itemKey = item.Substring(0, index);
                    // Takes everything after the '='. For "launcher=1", index is 8 and the length
                    // is 10, so the value is Substring(9, 1), which is "1". A trailing '=' gives
                    // an empty value.
                    string itemValue = item.Substring(index + 1, item.Length - 1 - index);
                    if (itemKey == "launcher")
                    {
                        // When several "launcher=" items appear, the last one wins.
                        _isLauncher = itemValue;
                    }
                }
            }
        }

        /// <summary>
        ///  修订皮肤样式配置
        /// </summary>
        /// <param name="strStyleFile"></param>
        private static void ModifyStyle(string strStyleFile)
        {
            try
            {
                // Returns without writing anything if the file disappeared after UpdateThemeStyle
                // checked it.
                if (File.Exists(strStyleFile) == false)
                    return;

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(strStyleFile);

                XmlElement xmlElement = xmlDocument.DocumentElement;
                // The relative XPath matches only direct Style children of the root, by their id
                // attribute.
                XmlNode node = xmlElement.SelectSingleNode("Style[@id='text_deep']");
                if (node == null)
                {
                    // Missing ids are appended at the end of the root with the same textcolor that
                    // CreateStyle gives them, so a patched file matches a freshly generated one
                    // for these two styles.
                    XmlElement styleElement2 = AppendStyleNode(xmlDocument, xmlElement, "text_deep");
                    styleElement2.SetAttribute("textcolor", BrushKeys.C2);
                }

                XmlNode node2 = xmlElement.SelectSingleNode("Style[@id='text_deeper']");
                if (node2 == null)
                {
                    XmlElement styleElement2 = AppendStyleNode(xmlDocument, xmlElement, "text_deeper");
                    styleElement2.SetAttribute("textcolor", BrushKeys.C2);
                }

                // The file is saved even when nothing was added.
                xmlDocument.Save(strStyleFile);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "LauncherManager.ModifyStyle", "");
                // Any load, XPath or save failure, including a document with no root element,
                // falls back to rebuilding the whole file.
                GenerateStyle(strStyleFile);
            }
        }

        /// <summary>
        /// 生成皮肤样式配置
        /// 注意字段的大小写
        /// 占主题色用法
        /// 主要表述系统主题的样式定义
        /// 1，窗口相关的主体背景色、标题背景色、标题字体颜色，等
        /// 2，文本相关的文本字体颜色
        /// 3，图标相关的运行状态、系统图标、消息提示等的图标和颜色
        /// 4，菜单按钮等相关的按钮的颜色
        /// </summary>
        /// <param name="strStyleFile"></param>
        private static void GenerateStyle(string strStyleFile)
        {
            try
            {
                // Builds a new document from scratch, and the save overwrites the file, so any
                // previous content is discarded.
                XmlDocument xmlDocument = new XmlDocument();
                // 创建XML声明节点
                XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
                // 将声明节点添加到XML文档中
                xmlDocument.AppendChild(xmlDeclaration);

                // The theme attribute written here is what UpdateThemeStyle compares on the next
                // run to choose between patching and rebuilding.
                XmlElement globalElement = xmlDocument.CreateElement("Global");
                string themeName = ThemeManager.Current.GetValue(ThemeConfigKeys.ThemeName);
                globalElement.SetAttribute("theme", themeName);

                xmlDocument.AppendChild(globalElement);

                //color
                //的值是8位十六进制表示的颜色值，按顺序说明为：alpha透明度、red红色、green绿色、blue蓝色。
                string[] colorStrs = new string[] { BrushKeys.C1,BrushKeys.C2,BrushKeys.C3,BrushKeys.C4
                    ,BrushKeys.F1,BrushKeys.F2,BrushKeys.F3, BrushKeys.F4
                    ,BrushKeys.L1,BrushKeys.L2,BrushKeys.L3,BrushKeys.L4
                    ,BrushKeys.T1 ,BrushKeys.T2 ,BrushKeys.T3 ,BrushKeys.T4
                    , BrushKeys.Cyan6, BrushKeys.Gray9, BrushKeys.Gold6, BrushKeys.Green6, BrushKeys.Red5, BrushKeys.Red6 , BrushKeys.Blue6
                };

                // 资源颜色在Color字段
                foreach (var item in colorStrs)
                {
                    // One Color element is written per brush key, in array order, with the key as
                    // its id. The Style attributes from CreateStyle refer to these ids, and every
                    // key they use appears in this list.
                    var colorElement = xmlDocument.CreateElement("Color");
                    colorElement.SetAttribute("id", item);

                    //Resoures中是用#AARRGGBB表示的颜色值
                    var colorValue = Theme.SolidColorBrushes[item].Color;
                    // Each channel is formatted as two upper-case hex digits in ARGB order, so
                    // A=255, R=16, G=32, B=48 gives "#FF102030". Any exception in this loop skips
                    // the save below and leaves the previous file unchanged.
                    colorElement.SetAttribute("value", (string)$"#{colorValue.A:X2}{colorValue.R:X2}{colorValue.G:X2}{colorValue.B:X2}");
                    globalElement.AppendChild(colorElement);
                }

                // Style elements are appended after all the Color elements.
                CreateStyle(xmlDocument, globalElement);

                xmlDocument.Save(strStyleFile);
            }
            catch (System.Exception ex)
            {
                // Errors are only logged; there is no further fallback from here.
                APMLogger.AddQuoteExceptionAndLocal(ex, "LauncherManager.GenerateStyle", "");
            }
        }

        /// <summary>
        /// 生成指标样式文件
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="globalElement"></param>
        private static void CreateStyle(XmlDocument xmlDocument, XmlElement globalElement)
        {
            #region window
            //主窗体背景
            XmlElement styleElement = AppendStyleNode(xmlDocument, globalElement, "window_background");
            // Color-valued attributes hold brush key ids that match the id of a Color element
            // written by GenerateStyle, not literal color values.
            styleElement.SetAttribute("bkcolor", BrushKeys.F2);
            styleElement.SetAttribute("bordercolor", BrushKeys.L3);

            //标题栏颜色
            styleElement = AppendStyleNode(xmlDocument, globalElement, "window_titlebar");
            styleElement.SetAttribute("bkcolor", BrushKeys.F3);
            // Margins and sizes are written as plain comma-separated strings.
            styleElement.SetAttribute("padding", "1,1,1,0");

            styleElement = AppendStyleNode(xmlDocument, globalElement, "window_titletext");
            styleElement.SetAttribute("textcolor", BrushKeys.C2);

            styleElement = AppendStyleNode(xmlDocument, globalElement, "window_icon");
            styleElement.SetAttribute("width", "24");
            styleElement.SetAttribute("height", "24");
            styleElement.SetAttribute("padding", "4,4");
            styleElement.SetAttribute("bkimage", "icon/futures.png");
            #endregion

            #region 文本
            //文本普通
            styleElement = AppendStyleNode(xmlDocument, globalElement, "text_normal");
            styleElement.SetAttribute("textcolor", BrushKeys.C2);

            //文本加深
            styleElement = AppendStyleNode(xmlDocument, globalElement, "text_deep");
            // ModifyStyle also adds text_deep and text_deeper with this same C2 value, so the two
            // places must change together.
            styleElement.SetAttribute("textcolor", BrushKeys.C2);

            //文本加深深一次
            styleElement = AppendStyleNode(xmlDocument, globalElement, "text_deeper");
            styleElement.SetAttribute("textcolor", BrushKeys.C2);	//深色主题下直接用返红文本看不出来

            //文本上涨
            styleElement = AppendStyleNode(xmlDocument, globalElement, "text_green");
            styleElement.SetAttribute("textcolor", BrushKeys.Cyan6);

            //文本下跌
            styleElement = AppendStyleNode(xmlDocument, globalElement, "text_red");
            styleElement.SetAttribute("textcolor", BrushKeys.Red6);

            styleElement = AppendStyleNode(xmlDocument, globalElement, "line_split");
            styleElement.SetAttribute("bkcolor", BrushKeys.F4);
            #endregion

            #region 系统按钮
            styleElement = AppendStyleNode(xmlDocument, globalElement, "btn_min");
            styleElement.SetAttribute("normalimage", "image/minimize.svg");
            styleElement.SetAttribute("hotimage", "image/minimize_hover.svg");
            styleElement.SetAttribute("pushedimage", "image/minimize_click.svg");
            styleElement.SetAttribute("width", "32");
            styleElement.SetAttribute("height", "32");
            styleElement.SetAttribute("padding", "0,0,0,0");

            styleElement = AppendStyleNode(xmlDocument, globalElement, "btn_close");
            styleElement.SetAttribute("normalimage", "image/close_btn.svg");
            styleElement.SetAttribute("hotimage", "image/close_btn_hover.svg");
            styleElement.SetAttribute("pushedimage", "image/close_btn_click.svg");
            styleElement.SetAttribute("width", "32");
            styleElement.SetAttribute("height", "32");
            styleElement.SetAttribute("padding", "0,0,0,0");

            //按钮-主色
            styleElement = AppendStyleNode(xmlDocument, globalElement, "btn_primary");
            styleElement.SetAttribute("bkcolor", BrushKeys.T2);
            styleElement.SetAttribute("textcolor", BrushKeys.C2);
            styleElement.SetAttribute("hotbkcolor", BrushKeys.T3);
            styleElement.SetAttribute("hottextcolor", BrushKeys.C1);
            styleElement.SetAttribute("pushedbkcolor", BrushKeys.T2);
            styleElement.SetAttribute("pushedtextcolor", BrushKeys.C2);
            styleElement.SetAttribute("borderround", "2,2");

            //按钮-次色
            styleElement = AppendStyleNode(xmlDocument, globalElement, "btn_secondary");
            styleElement.SetAttribute("bkcolor", BrushKeys.F3);
            styleElement.SetAttribute("textcolor", BrushKeys.C2);
            styleElement.SetAttribute("hotbkcolor", BrushKeys.F4);
            styleElement.SetAttribute("hottextcolor", BrushKeys.C1);
            styleElement.SetAttribute("pushedbkcolor", BrushKeys.F3);
            styleElement.SetAttribute("pushedtextcolor", BrushKeys.C2);
            styleElement.SetAttribute("borderround", "2,2");

            //按钮-纯文本
            styleElement = AppendStyleNode(xmlDocument, globalElement, "btn_pure_text");
            styleElement.SetAttribute("textcolor", BrushKeys.C2);
            styleElement.SetAttribute("hottextcolor", BrushKeys.C4);
            #endregion

            #region 图标
            //messagebox 带颜色的系统图标提示
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_ok");
            styleElement.SetAttribute("width", "22");
            styleElement.SetAttribute("height", "22");
            styleElement.SetAttribute("bkimage", "msgbox/ok.svg");

            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_info");
            styleElement.SetAttribute("width", "22");
            styleElement.SetAttribute("height", "22");
            styleElement.SetAttribute("bkimage", "msgbox/info.svg");

            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_warning");
            styleElement.SetAttribute("width", "22");
            styleElement.SetAttribute("height", "22");
            styleElement.SetAttribute("bkimage", "msgbox/warning.svg");

            // Uses the same warning image as icon_warning, at a 14-pixel size.
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_warning_small");
            styleElement.SetAttribute("width", "14");
            styleElement.SetAttribute("height", "14");
            styleElement.SetAttribute("bkimage", "msgbox/warning.svg");

            // error图标
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_error");
            styleElement.SetAttribute("width", "22");
            styleElement.SetAttribute("height", "22");
            styleElement.SetAttribute("bkimage", "msgbox/error.svg");

            // The run-state indicators set bkcolor only; no image is given.
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_run_normal");
            styleElement.SetAttribute("bkcolor", BrushKeys.C2);
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_run_success");
            styleElement.SetAttribute("bkcolor", BrushKeys.Cyan6);
            styleElement = AppendStyleNode(xmlDocument, globalElement, "icon_run_failed");
            styleElement.SetAttribute("bkcolor", BrushKeys.Red6);
            #endregion

            //progress bar
            styleElement = AppendStyleNode(xmlDocument, globalElement, "progress_bar");
            styleElement.SetAttribute("bkcolor", BrushKeys.F3);
            styleElement.SetAttribute("forecolor", BrushKeys.T4);

            #region option
            styleElement = AppendStyleNode(xmlDocument, globalElement, "option_normal");
            styleElement.SetAttribute("bkcolor", BrushKeys.F2);
            styleElement.SetAttribute("textcolor", BrushKeys.C2);
            styleElement.SetAttribute("selectedtextcolor", BrushKeys.C4);
            styleElement.SetAttribute("normalimage", "image/btn_more.svg");
            styleElement.SetAttribute("hotimage", "image/btn_more.svg");
            styleElement.SetAttribute("pushedimage", "image/btn_more_click.svg");
            styleElement.SetAttribute("selectedimage", "image/btn_more_click.svg");
            #endregion

            #region 菜单
            styleElement = AppendStyleNode(xmlDocument, globalElement, "menu_normal");
            styleElement.SetAttribute("inset", "1,1,1,1");
            styleElement.SetAttribute("bordersize", "1");
            styleElement.SetAttribute("bordercolor", BrushKeys.L3);
            styleElement.SetAttribute("itemalign", "center");
            styleElement.SetAttribute("bkcolor", BrushKeys.F2);
            styleElement.SetAttribute("itemtextcolor", BrushKeys.C2);
            styleElement.SetAttribute("itemhotbkcolor", BrushKeys.T2);
            styleElement.SetAttribute("itemhottextcolor", BrushKeys.C1);
            styleElement.SetAttribute("itemselectedbkcolor", BrushKeys.T2);
            styleElement.SetAttribute("itemselectedtextcolor", BrushKeys.C1);
            #endregion

            #region
            styleElement = AppendStyleNode(xmlDocument, globalElement, "vscrollbar_normal");
            styleElement.SetAttribute("width", "7");
            styleElement.SetAttribute("cursor", "hand");
            styleElement.SetAttribute("showbutton1", "false");
            styleElement.SetAttribute("showbutton2", "false");

            // 这个颜色不是通用随着主题变化的，而是暗亮主题共用的
            styleElement.SetAttribute("thumbnormalimage", @"file='image/vscrollbarbk_normal_white.svg' corner='0,4,0,4'");
            // The hot and pushed thumbs use one image, and only the normal thumb differs.
            styleElement.SetAttribute("thumbhotimage", @"file='image/vscrollbarbk_white.svg' corner='0,4,0,4'");
            styleElement.SetAttribute("thumbpushedimage", @"file='image/vscrollbarbk_white.svg' corner='0,4,0,4'");
            #endregion
        }

        /// <summary>
        /// Creates a Style element with the given id and appends it as the last child of the parent
        /// passed in, which may be the root of a loaded document as in ModifyStyle. It does not
        /// look for an existing node with that id, so each caller decides whether to add one.
        /// </summary>
        private static XmlElement AppendStyleNode(XmlDocument xmlDocument, XmlNode globalElement, string id)
        {
            XmlElement styleElement = xmlDocument.CreateElement("Style");
            styleElement.SetAttribute("id", id);
            globalElement.AppendChild(styleElement);
            return styleElement;
        }

        /// <summary>
        /// 升级之前的操作
        /// </summary>
        private static void DoBeforeUpdate()
        {
            // 保存指标配置
            ChartConfigManager.SaveChartConfigFile();
        }
        #endregion
    }
}
