/*
 * Installs a built-in chart index into the current user's candle folder and returns the label its
 * install button should show next. The base constructor shows the derived card's MainChildren.
 * SolveSetupEvent either installs straight away or, when a .py or .txt file with the same name is
 * already there, refuses with a tip. OpenZhuFuDialog covers the name-clash case: it asks for a new
 * name, renames the user's existing file, and then installs. MaxIndex and IsNameRepeat scan the
 * candle folder and its Main subfolder, and both feed the name suggested in the dialog.
 */
using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.Sdk.Tip;
using Weldalio.UI.Controls;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Weldalio.Widgets.Charting.IndexManager
{
    public abstract class Card : UserControl
    {
        public Card()
        {
            // Derived classes must already return their MainChildren when this base constructor
            // runs, because their own constructor bodies run only after it.
            Content = MainChildren;
        }
        public abstract UIElement MainChildren { get; set; }
        public abstract IndexCard CurIndexCard { get; set; }
        public abstract UIElement root { get; set; }
        public abstract WeldalioWindow parent_window { get; set; }
        public abstract WhereAmI whereAmI { get; set; }

        /// <summary>
        /// Source folder of the built-in index, named by its IndexId under modules/System_Index.
        /// </summary>
        public string OriginPath { get { return Path.Combine(IndexFileTools.BaseDir, "modules", "System_Index", CurIndexCard.IndexId); } }
        /// <summary>
        /// Destination folder for the user's installed index files, which IsNameRepeat and MaxIndex
        /// also scan.
        /// </summary>
        public string ItemPath { get { return Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName()) + @"\function\candle"; } }
        /// <summary>
        /// Returns the label the button should show afterwards, which matches the labels used by
        /// Text. On a name clash nothing is copied and the card stays uninstalled. On success the
        /// callback receives false, marking an install that needed no rename.
        /// </summary>
        public string SolveSetupEvent(SetUpHappended setUpHappended = null)
        {
            var res = string.Empty;
            // This local shadows the property, so the copy below uses this.ItemPath to reach the
            // destination folder.
            var ItemPath = string.Empty;
            res = "安装";
            if (IsNameRepeat(CurIndexCard.index_name, out ItemPath))
            {
                TippBox.Show("", "安装" + CurIndexCard.index_name + "指标失败，请检查是否存在相同指标名文件。您可以选择在编辑指标中删除或者重命名该指标后重试!", root, System.Windows.Controls.Primitives.PlacementMode.Center, 5);
                return res;
            }
            res = "卸载";
            IndexFileTools.Copy(OriginPath, this.ItemPath, false);
            // Records the installed index for the current user in UserIndexConfig.xml after the
            // files are copied.
            IndexFileTools.XmlWriter(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName()) + @"\UserIndexConfig.xml", CurIndexCard.IndexId, CurIndexCard.index_name, Helpers.GetCurUserName());
            setUpHappended?.Invoke(new SetStruct() { IndexID = CurIndexCard.IndexId, intallType = IntallType.Install },this, false);
            TippBox.Show("", "安装"+ CurIndexCard.index_name+"指标成功", root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
            return res;
        }

        /// <summary>
        /// Shows a modal dialog for renaming the user's clashing file, then installs the built-in
        /// index. The out value res is set on every path: "卸载" only after both the rename and the
        /// copy succeed, and "安装" otherwise.
        /// </summary>
        public void OpenZhuFuDialog(string indexname, SetUpHappended setUpHappended,string repeatpath,out string res)
        {
            var module_widget = new UserControl()
            {
                Width = 255,
                Height = 120
            };
            string tttt = string.Empty;
            string str_title = "提示";
            var panel = new DockPanel { LastChildFill = false };
            var message = new DockPanel { LastChildFill = false };
            var label = new TextBlock { Text = "已存在该指标，请重命名原指标文件：", TextWrapping = TextWrapping.Wrap };
            // Suggests a free name. If indexname1 is not taken it is offered; otherwise the
            // highest number plus one is offered. For example, with "ma1" and "ma3" present
            // MaxIndex returns 3, so "ma4" is offered. If only "ma1" exists, MaxIndex stays 1 but
            // "ma1" is taken, so "ma2" is offered. Input is forced to lower case and limited to 14
            // characters.
            var tx_name = new TextBox { CharacterCasing = CharacterCasing.Lower, MaxLength = 14,Text=MaxIndex(indexname)==1 && !IsNameRepeat(indexname + 1.ToString(), out tttt)? indexname+ 1.ToString(): indexname + (MaxIndex(indexname)+1).ToString() , Margin = new Thickness(0, 5, 0, 5) };
            message.AddChild(label, Dock.Top);
            message.AddChild(tx_name, Dock.Top);
            var buttonPanel = new DockPanel { LastChildFill = false };
            var ok_button = new OkButton { Width = 75, Margin = new Thickness(0, 0, 10, 0) };
            var cancel_buttom = new DialogButton("Common.DialogCancel") { Width = 75, Margin = new Thickness(0, 0, 0, 0) };
            buttonPanel.Children.Add(cancel_buttom);
            buttonPanel.Children.Add(ok_button);
            DockPanel.SetDock(ok_button, Dock.Right);
            DockPanel.SetDock(cancel_buttom, Dock.Right);
            panel.Children.Add(buttonPanel);
            panel.Children.Add(message);
            var tb_error = new TextBlock { Text = "" };
            tb_error.SetForegroundKey(BrushKeys.DataRise);
            panel.Children.Add(tb_error);
            DockPanel.SetDock(message, Dock.Top);
            DockPanel.SetDock(tb_error, Dock.Top);
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            module_widget.Content = panel;
            var module_window = new WeldalioWindow(true, false) { ResizeMode = ResizeMode.NoResize };
            module_window.Content = module_widget;
            module_window.Width = 325;
            module_window.Height = 203;

            module_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            cancel_buttom.Click += (s, e) =>
            {
                module_window.DialogResult = false;
                module_window.Close();
            };
            // This unused Label exists only so that setting its Name can test whether a name is a
            // valid WPF element name.
            var lb = new Label();
            module_window.Loaded += (sender, e) =>
            {
                module_window.SetTitleContent(str_title);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                // Marks caption double-clicks as handled, so double-clicking the title bar does
                // nothing in this non-resizable dialog.
                module_window.CaptionBar.PreviewMouseDoubleClick += (sender2, e2) =>
                {
                    e2.Handled = true;
                };
            };

            // Keeps the dialog open and shows an error line until the name is non-empty, unused in
            // either candle folder, and accepted as an element name.
            ok_button.Click += (s, e) =>
            {
                string name = tx_name.Text;
                
                if (name == null || name.Length == 0)
                {
                    tb_error.Text = "请输入指标名称";
                    return;
                }
                if (IsNameRepeat(name, out tttt) == true)
                {
                    tb_error.Text = "已存在该指标";
                    return;
                }
                try
                {
                    // The FrameworkElement.Name setter throws for names that are not valid
                    // identifiers, and the catch turns that into the error text.
                    lb.Name = name;
                }
                catch (Exception)
                {
                    tb_error.Text = "名字里不能含有符号,必须以字母开始";
                    return;
                }
                e.Handled = true;
                module_window.DialogResult = true;
                module_window.Close();
            };
            module_window.ShowInTaskbar = false;
            var result = module_window.ShowDialog();
            if (result == true)
            {
                try
                {

                    // Because of the short-circuit, the copy runs only if renaming the clashing
                    // file in repeatpath succeeded. The callback then receives true, marking an
                    // install that followed a rename.
                    if (IndexFileTools.RenameFileHelper(repeatpath, CurIndexCard.index_name, tx_name.Text)&& IndexFileTools.Copy(OriginPath, ItemPath, true))
                    {
                        // Only set when both the rename and the copy succeeded.
                        res = "卸载";
                        IndexFileTools.XmlWriter(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName()) + @"\UserIndexConfig.xml", CurIndexCard.IndexId, CurIndexCard.index_name, Helpers.GetCurUserName());
                         setUpHappended?.Invoke(new SetStruct() { IndexID = CurIndexCard.IndexId, intallType = IntallType.Install },this, true);
                        TippBox.Show("", "安装" + CurIndexCard.index_name + "指标成功。", root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    }
                    else
                    {
                        res = "安装";
                    }
                }
                catch (Exception)
                {
                    TippBox.Show("Common.TipBox.InstallFailed", root, System.Windows.Controls.Primitives.PlacementMode.Center, 2);
                    res = "安装";
                }
            }
            else
            {
                res = "安装";
            }
        }
        /// <summary>
        /// Returns the largest number n found in files named indexname followed by n in candle or
        /// candle\Main, or 1 if there are none. A missing folder simply adds no files. A name that
        /// does not match gives an empty group, and the int.Parse error it throws is swallowed, so
        /// that file is skipped.
        /// </summary>
        protected int MaxIndex(string indexname)
        {
            var path = System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName()) + @"\function\candle";
            var path2= System.IO.Path.Combine(path, "Main");
            var reg = new Regex(indexname + @"(\d+)");
            var files = new System.Collections.Generic.List<string>();
            try
            {
                files = Directory.GetFiles(path2).ToList<string>();
            }
            catch
            {

            }
            try
            {
                 files.AddRange(Directory.GetFiles(path).ToList<string>());
            }
            catch
            {

            }
            if (files.Count < 1)
            {
                return 1;
            }
            int max = 1;
            files.ForEach((it)=> {
                try
                {
                    var a = Path.GetFileNameWithoutExtension(it);
                    var fit = reg.Match(a);
                    
                    if (int.Parse(fit.Groups[1].Value) > max)
                    {
                        max = int.Parse(fit.Groups[1].Value);
                    }
                }
                catch
                {
                }

            });
            return max;
        }
        /// <summary>
        /// Checks for IndexName.py or IndexName.txt, first in candle and then in candle\Main. The
        /// out value is the folder where the match was found, or empty when there is no match. The
        /// dialog later uses that folder for the rename.
        /// </summary>
        protected bool IsNameRepeat(string IndexName, out string ItemaPath)
        {
            var path = System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName()) + @"\function\candle";
            var path2 = System.IO.Path.Combine(path, "Main");
            if (File.Exists(path + "\\" + IndexName + ".py") || File.Exists(path + "\\" + IndexName + ".txt"))
            {
                ItemaPath = path;
                return true;
            }
            else if (File.Exists(path2 + "\\" + IndexName + ".py") || File.Exists(path2 + "\\" + IndexName + ".txt"))
            {
                ItemaPath = path2;
                return true;
            }
            else
            {
                ItemaPath = string.Empty;
                return false;
            }


        }
        public string Text
        {
            get
            {
                // A card that is set up shows "卸载", and one that is not set up shows "安装".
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
