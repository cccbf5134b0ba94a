/*
 * Base for cards that install a system indicator into the current user's candle function folder.
 * OriginPath points at the card's source under modules/System_Index, and ItemPath points at the
 * user's target folder. SolveSetupEvent copies from source to target when no file with the same
 * name exists. IsNameRepeat and MaxIndex scan that target folder and its Main subfolder for .py or
 * .txt files. When names clash, OpenZhuFuDialog suggests a numbered name, renames the existing
 * file and then copies. Both install paths return the label the button should show next, from the
 * same pair "安装"/"卸载" that Text derives from CurIndexCard.isSetup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;
using System.Windows.Shapes;
using Weldalio.Sdk.Tip;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Card基类
    /// </summary>
    public abstract  class Card : UserControl
    {
        /// <summary>
        /// 主元素
        /// </summary>
        public abstract UIElement MainChildren { get; set; }

        /// <summary>
        /// 模块
        /// </summary>
        public abstract IndexCard CurIndexCard { get; set; }
        /// <summary>
        ///根节点
        /// </summary>
        public abstract UIElement root { get; set; }

        /// <summary>
        /// 主窗体
        /// </summary>
        public abstract WeldalioWindow parent_window { get; set; }
      
        /// <summary>
        /// 模块状态
        /// </summary>
        public abstract WhereAmI whereAmI { get; set; }

        /// <summary>
        ///  构造函数
        /// </summary>
        public Card()
        {
            // MainChildren is abstract and is read here in the base constructor, so Content gets
            // whatever the derived override returns before any derived constructor body has run.
            this.Content = MainChildren;
        }
        /// <summary>
        ///指标原路径
        /// </summary>
        public string OriginPath
        {
            get
            {
                // The last path part is CurIndexCard.IndexId, so CurIndexCard must be set before
                // this is read.
                return System.IO.Path.Combine(IndicatorFileManager.BaseDir, "modules", "System_Index", CurIndexCard.IndexId);
            }
        }
        /// <summary>
        /// 指标目标路径
        /// </summary>
        public static string ItemPath
        {
            get
            {
                // This is the same folder that MaxIndex and IsNameRepeat call mydir, so an
                // installed copy lands where later clash checks look.
                return System.IO.Path.Combine(IndicatorFileManager.BaseDir, "users", Weldalio.Sdk.Helpers.GetCurUserName(), "function", "candle");
            }
        }
        /// <summary>
        ///  安装与卸载按钮的事件
        /// </summary>
        /// <param name="setUpHappended"></param>
        /// <returns></returns>
        public string SolveSetupEvent(SetUpHappended setUpHappended = null)
        {
            // The returned string is the next button label: it stays "安装" when the install is
            // refused and becomes "卸载" once the copy has been made.
            string res = string.Empty;
            string repeatpath = string.Empty;
            res = "安装";
            // On a clash the tip stays up for 5 rather than 2, nothing is copied and no callback
            // is raised.
            if (IsNameRepeat(CurIndexCard.index_name, out repeatpath))
            {
                TippBox.Show("", "安装" + CurIndexCard.index_name + "指标失败，请检查是否存在相同指标名文件。您可以选择在编辑指标中删除或者重命名该指标后重试!", root, System.Windows.Controls.Primitives.PlacementMode.Center, 5);
            }
            else
            {
                res = "卸载";
                IndicatorFileManager.Copy(OriginPath, ItemPath, false);
                if (setUpHappended != null)
                {
                    // The callback gets false as its last argument here, while the rename path in
                    // OpenZhuFuDialog passes true.
                    setUpHappended(new SetStruct { IndexID = CurIndexCard.IndexId, intallType = IntallType.Install }, this, false);
                }
                TippBox.Show("", "安装" + CurIndexCard.index_name + "指标成功", root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
            }
            return res;
        }

        /// <summary>
        /// 打开主副图指标安装对话框
        /// </summary>
        /// <returns></returns>
        public void OpenZhuFuDialog(string indexname, SetUpHappended setUpHappended, string repeatpath, out string res)
        {
            // The dialog is built entirely in code: a top panel holding the prompt and name box,
            // an error line under it, and a button row docked to the bottom.
            var child = new UserControl { Width = 255, Height = 120 };
            var str_title = "提示";
            // This local root shadows the root property, which is why the tip calls further down
            // use this.root.
            var root = new DockPanel { LastChildFill = false };
            var p = new DockPanel { LastChildFill = false };
           
            var tb_tip = new TextBlock { Text = "已存在该指标，请重命名原指标文件：", TextWrapping = TextWrapping.Wrap };
            // Input is forced to lowercase and capped at 14 characters, so the suggested name
            // below is cut the same way.
            var tx_name = new TextBox { CharacterCasing = CharacterCasing.Lower, MaxLength = 14, Margin = new Thickness(0, 5, 0, 5) };
            // Example: for indexname "ma" with files ma.py and ma3.txt present, MaxIndex returns 3
            // and the box shows "ma4". When MaxIndex returns 1 and "ma1" is free, "ma1" is shown;
            // otherwise it shows "ma" plus max+1.
            tx_name.Text = MaxIndex(indexname) == 1 && !IsNameRepeat(indexname + 1, out _) ? indexname + 1 : indexname + (MaxIndex(indexname) + 1);
            p.AddChild(tb_tip, Dock.Top);
            p.AddChild(tx_name, Dock.Top);
            var btnp = new DockPanel { LastChildFill = false };
            var yes_btn = new WeldalioPrimaryButton { Margin = new Thickness(0, 0, 10, 0) };
            var dialogCancel = new WeldalioSecondaryButton() { ContentKey = "Common.DialogCancel"};
            var no_btn = dialogCancel;
            btnp.Children.Add(no_btn); btnp.Children.Add(yes_btn);
            DockPanel.SetDock(yes_btn, Dock.Right); DockPanel.SetDock(no_btn, Dock.Right);
            root.Children.Add(btnp);
            root.Children.Add(p);
            // The error line takes the DataRise brush both as a direct value and through
            // SetForegroundKey, which keeps it tied to the theme key.
            var tb_error = new TextBlock { Foreground = Weldalio.UI.Theme.Brushes[BrushKeys.DataRise], Text = "" }; tb_error.SetForegroundKey(BrushKeys.DataRise);
            root.Children.Add(tb_error);
            DockPanel.SetDock(p, Dock.Top);
            DockPanel.SetDock(tb_error, Dock.Top);
            DockPanel.SetDock(btnp, Dock.Bottom);
            child.Content = root;
            var module_window = new WeldalioWindow(true, false)
            {
                ResizeMode = ResizeMode.NoResize,
                Content = child,
                Width = 300 + 25,
                Height = 180 + 23,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
           
            no_btn.Click += (s, e) =>
                {
                    // Setting DialogResult to false makes ShowDialog return false, so the caller
                    // takes the else branch and res is "安装".
                    module_window.DialogResult = false; module_window.Close();
                };
            Label lb = new Label();
            // Title and caption-bar tweaks wait for Loaded, because CaptionBar and the window
            // buttons are only read once the window is loaded.
            module_window.Loaded += (sender, e) =>
                {
                    
                    module_window.SetTitleContent(str_title);
                    module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    module_window.CaptionBar.PreviewMouseDoubleClick += (sender2, e2) =>
                        {
                            // Double-clicks on the caption bar are marked handled so they go no
                            // further.
                            e2.Handled = true;
                        };

                };
            yes_btn.Click += (s, e) =>
                {
                    string temp = tx_name.Text;
                    if (string.IsNullOrEmpty(temp))
                    {
                        tb_error.Text = "请输入指标名称";
                        return;
                    }
                    // A name that clashes is refused; the rename that follows uses the clash
                    // folder passed in.
                    if (IsNameRepeat(temp, out _))
                    {
                        tb_error.Text = "已存在该指标";
                        return;
                    }
                    try
                    {
                        // Setting Name on a WPF element throws for a string that is not a valid
                        // identifier, so this throwaway Label is used only to check the typed
                        // name.
                        lb.Name = temp;
                    }
                    catch (Exception)
                    {
                        tb_error.Text = "名字里不能含有符号,必须以字母开始";
                        return;
                    }
                    e.Handled = true;
                    // Closing with DialogResult true is the only way the rename-and-copy branch
                    // below runs.
                    module_window.DialogResult = true; module_window.Close();
                };
            module_window.ShowInTaskbar = false;
            // ShowDialog blocks until the window closes. Closing it without setting DialogResult
            // returns false.
            var result = module_window.ShowDialog();
            // The rename must succeed before the copy is tried; if either returns false, no
            // success tip is shown and res stays "安装".
            if (result == true)
            {
                try
                {
                    res = "安装";
                    // The new name comes from tx_name, and the folder to rename in is the clash
                    // folder the caller found through IsNameRepeat.
                    if (IndicatorFileManager.RenameFileHelper(repeatpath, CurIndexCard.index_name, tx_name.Text) && IndicatorFileManager.Copy(OriginPath, ItemPath, true))
                    {
                        res = "卸载";
                        if (setUpHappended != null)
                        {
                            setUpHappended(new SetStruct { IndexID = CurIndexCard.IndexId, intallType = IntallType.Install }, this, true);
                        }
                        TippBox.Show("", "安装" + CurIndexCard.index_name + "指标成功。", this.root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    }
                }
                catch (Exception ex)
                {
                    TippBox.Show("Common.TipBox.InstallFailed", this.root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    res = "安装";
                    // Any exception from the rename or copy shows a failure tip, keeps "安装", and
                    // is reported with this widget name and the method name.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                    {
                        WidgetName = "CardBaseClass",
                        Business = nameof(OpenZhuFuDialog)
                    }, ex);
                }    
            }
            else
            {
                res = "安装";
            }
        }
        /// <summary>
        /// 重名时的命名
        /// </summary>
        /// <param name="indexname"></param>
        /// <returns></returns>
        protected static int MaxIndex(string indexname)
        {
            // The same two folders as IsNameRepeat are scanned: the user's candle folder and its
            // Main subfolder.
            var mydir = System.IO.Path.Combine(IndicatorFileManager.BaseDir, "users", Weldalio.Sdk.Helpers.GetCurUserName(), "function", "candle");
            var systemDir = System.IO.Path.Combine(mydir, "Main");
            // indexname goes into the pattern as it is and the match is not anchored, so any file
            // name that contains indexname followed by digits counts.
            var regex = new Regex(indexname + "(\\d+)");
            List<string> strs = new List<string>();
            try
            {
                // A missing or unreadable folder is skipped quietly, leaving strs empty or partly
                // filled.
                strs = Directory.GetFiles(systemDir).ToList();
            }
            catch (System.Exception)
            {
            }
            try
            {
                strs.AddRange(Directory.GetFiles(mydir).ToList());
            }
            catch (System.Exception)
            {
            }
            if (strs.Count < 1)
            {
                // With no files in either folder the result is 1, the same value as when the files
                // exist but none carries a number.
                return 1;
            }
            int res = 1;
            // For a name with no match, Groups[1].Value is empty and Convert.ToInt32 throws, which
            // the catch swallows. Example: files ma.py, ma2.py and ma7.txt give 7, and the result
            // is never below 1.
            strs.ForEach((it) =>
            {
                try
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(it);
                    Match match = regex.Match(name);
                    if (Convert.ToInt32(match.Groups[1].Value) > res)
                    {
                        res = Convert.ToInt32(match.Groups[1].Value);
                    }
                }
                catch (System.Exception)
                {
                }
            });
            return res;
        }
        /// <summary>
        ///  指标名是否重复
        /// </summary>
        /// <param name="IndexName"></param>
        /// <param name="ItemaPath"></param>
        /// <returns></returns>
        protected static bool IsNameRepeat(string IndexName, out string ItemaPath)
        {
            // The user folder is checked before Main, so when both hold the name, the out path is
            // the user folder.
            var mydir = System.IO.Path.Combine(IndicatorFileManager.BaseDir, "users", Weldalio.Sdk.Helpers.GetCurUserName(), "function", "candle");
            var systemDir = System.IO.Path.Combine(mydir, "Main");
            if (System.IO.File.Exists(System.IO.Path.Combine(mydir, IndexName + ".py")) || System.IO.File.Exists(System.IO.Path.Combine(mydir, IndexName + ".txt")))
            {
                ItemaPath = mydir;
                return true;
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(systemDir, IndexName + ".py")) || System.IO.File.Exists(System.IO.Path.Combine(systemDir, IndexName + ".txt")))
            {
                ItemaPath = systemDir;
                return true;
            }
            // An empty path means no .py or .txt file with this name exists in either folder.
            ItemaPath = string.Empty;
            return false;
        }

        /// <summary>
        /// 按钮显示的文字
        /// </summary>
        public string Text
        {
            get
            {
                // An installed card shows "卸载" and one that is not installed shows "安装".
                if (CurIndexCard.isSetup)
                {
                    return "卸载";
                }
                else
                {
                    return "安装";
                }
            }
        }
    }
}
