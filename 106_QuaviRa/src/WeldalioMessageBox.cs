/*
 * A borderless, topmost, draggable dialog window built in code, centred on screen and sized to its
 * content, with colours and fonts taken from resource keys. The two-argument constructor builds a
 * title, a message and a single OK button. The parameterless one leaves the content empty until
 * InitOtherLayout adds a cancel button and a force-close button, which ends every process whose
 * executable path contains a given folder. OK and cancel set DialogResult to false, force-close
 * sets it to true, and the title bar's close button just closes the window. Setting DialogResult
 * requires the window to have been opened with ShowDialog.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace QuaviRa
{

    public class WeldalioMessageBox:Window
    {
        #region Ctor

        /// <summary>
        /// Both constructors replace this button with MakeCloseButton's result before any layout
        /// uses it.
        /// </summary>
        Button CloseBtn = new Button() { HorizontalAlignment=HorizontalAlignment.Right,VerticalAlignment=VerticalAlignment.Top};
        public WeldalioMessageBox(string title,string message)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SizeToContent = SizeToContent.WidthAndHeight;//设置属性
            this.WindowStyle = WindowStyle.None;
            // AllowsTransparency throws when the window is shown unless WindowStyle is None, so
            // both are fixed before it appears.
            this.AllowsTransparency = true;
            // A left press on any part of the window that no child handles starts a drag move.
            this.MouseLeftButtonDown += WeldalioMessageBox_MouseLeftButtonDown;
            this.BorderThickness = new Thickness(1);
            this.SetResourceReference(Window.BackgroundProperty,BrushKeys.Window);
            this.SetResourceReference(Window.BorderBrushProperty, BrushKeys.Border);
            // The close button must exist before InitDefaultLayout, because MakeTitle places
            // CloseBtn into the title bar.
            CloseBtn = MakeCloseButton("DrawingGroup.CloseBtn");
            this.Content = InitDefaultLayout(title,message);   
            this.Topmost = true;
        }

        public WeldalioMessageBox()
        { 
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SizeToContent = SizeToContent.WidthAndHeight;//设置属性
            this.WindowStyle = WindowStyle.None;
            this.AllowsTransparency = true;
            this.MouseLeftButtonDown += WeldalioMessageBox_MouseLeftButtonDown;
            this.BorderThickness = new Thickness(1);
            this.SetResourceReference(Window.BackgroundProperty, BrushKeys.Window);
            this.SetResourceReference(Window.BorderBrushProperty, BrushKeys.Border);
            CloseBtn = MakeCloseButton("DrawingGroup.CloseBtn");
            this.Topmost = true;
        }
        #endregion

        /// <summary>
        /// When attached to Closed, this handler shuts down the whole application rather than only
        /// this window.
        /// </summary>
        private void WeldalioMessageBox_Closed(object sender, System.EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// InitOtherLayout sets this folder, and KillBtn_Click matches process paths against it.
        /// </summary>
        private string AppPath = string.Empty;

        /// <summary>
        /// Builds a fixed 370 by 140 panel; the title and OK button are docked before the message,
        /// so the text, as the last child, fills the middle space left over.
        /// </summary>
        private DockPanel InitDefaultLayout(string title,string message)
        {
            var dock_panel = new DockPanel() { Width = 370, Height = 140 };
            var title_dock_panel = MakeTitle(title);

            var text_block = new TextBlock()
            {
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(5),
                Text = message,
                TextWrapping = TextWrapping.Wrap
            };
            var ok_button = new OkButton()
            {
                Content = "确定",
                Margin = new Thickness(0, 0, 30, 10),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            ok_button.Click += Btn_Click;
            dock_panel.AddChild(title_dock_panel, Dock.Top);
            dock_panel.AddChild(ok_button,Dock.Bottom);
            dock_panel.AddChild(text_block,Dock.Top);            
            return dock_panel;
        }
        /// <summary>
        /// Replaces the window content with the update-prompt layout and keeps binpath for the
        /// force-close handler; call it before showing a window made with the parameterless
        /// constructor.
        /// </summary>
        public void InitOtherLayout(string message,string binpath)
        {
            AppPath = binpath;
            var dock_panel = new DockPanel() { Width = 370, Height = 140 };
            var buttonpanel = new DockPanel();
            var title_dock_panel = MakeTitle("更新提示");
            var text_block = new TextBlock()
            {
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(5),
                Text = message,
                TextWrapping = TextWrapping.Wrap
            };
            var cancle_button = new DialogButton()
            {
                Height=22,
                Content = "取消",
                Margin = new Thickness(0, 0, 30, 10),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            var kill_button = new OkButton()
            {
                Height=22,
                Content = "强制关闭",
                Margin = new Thickness(0, 0, 30, 10),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            cancle_button.Click += Btn_Click;
            kill_button.Click += KillBtn_Click;
            // Both buttons dock Right in order, so cancel sits rightmost and force-close sits to
            // its left.
            buttonpanel.AddChild(cancle_button,Dock.Right);
            buttonpanel.AddChild(kill_button,Dock.Right);
            dock_panel.AddChild(title_dock_panel, Dock.Top);
            dock_panel.AddChild(buttonpanel, Dock.Bottom);
            dock_panel.AddChild(text_block, Dock.Top);
            this.Content = dock_panel;
        }

        /// <summary>
        /// Kills every process whose main module path contains AppPath; processes whose module
        /// cannot be read throw and are skipped, and each Process object is disposed either way.
        /// The dialog then closes with DialogResult true.
        /// </summary>
        private void KillBtn_Click(object sender, RoutedEventArgs e)
        {
            var AppProcess = Process.GetProcesses();
            try
            {
                foreach (var process in AppProcess)
                {
                    try
                    {
                        if (process.MainModule.FileName.Contains(AppPath))
                        {
                            process.Kill();
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }
            catch(System.Exception)
            {
            }
            var win = Window.GetWindow(sender as DependencyObject);
            // Setting DialogResult closes a window opened by ShowDialog and throws on a window
            // opened with Show.
            win.DialogResult = true;
        }
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(sender as DependencyObject);
            win.DialogResult = false;
        }

        /// <summary>
        /// Builds a title bar with an icon, a caption and the close button; LastChildFill false
        /// keeps the close button at its own size on the right instead of stretching it.
        /// </summary>
        private DockPanel MakeTitle(string tip)
        {
            var title_dock_panel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                LastChildFill = false
            };
            var title_label = new Label()
            {
                Content = tip,
                Margin = new Thickness(2,0,0,0),
                VerticalAlignment = VerticalAlignment.Center
            };
            var icon = new Image()
            {
                Source = UpdateWidget.CreateIconImageSource(),
                Height = 24,
                Width = 24,
                Margin = new Thickness(4, 3, 8, 3) 
            };
            title_label.SetFontSizeKey(FontKeys.Smaller);
            title_dock_panel.SetBackgroundKey("WeldalioWindow.TitleBackground");
            title_dock_panel.AddChild(icon,Dock.Left);
            title_dock_panel.AddChild(title_label, Dock.Left);
            title_dock_panel.AddChild(CloseBtn,Dock.Right);
            // Each run of MakeTitle attaches this handler to the shared CloseBtn again.
            CloseBtn.Click += CloseBtn_Click;
            return title_dock_panel;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        } 
        /// <summary>
        /// 窗体拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeldalioMessageBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer pressed at that moment, and that
            // exception is swallowed.
            try
            {
                var current_window = sender as Window;
                current_window.DragMove();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes a button whose content is a Path with its geometry taken from the drawkey resource
        /// and its fill following the text brush. For the close key, hovering switches the fill to
        /// the highlight brush and leaving restores it.
        /// </summary>
        private CloseButton MakeCloseButton(string drawkey)
        {
            Path img = new Path();
            img.SetResourceReference(Path.FillProperty,BrushKeys.Text);
            img.SetResourceReference(Path.DataProperty, drawkey);
            var btn = new CloseButton() { MinHeight = 30, MinWidth = 30, BorderThickness = new Thickness(0), Padding = new Thickness(0), Content = img };
            btn.SetFontSizeKey(FontKeys.Bigger);
            btn.SetResourceReference(CloseButton.FontFamilyProperty, FontKeys.SystemButton);
            if (drawkey == "DrawingGroup.CloseBtn")
            {
                btn.MouseEnter += (sender, e) => { img.SetResourceReference(Path.FillProperty, BrushKeys.TextHighlight); };
                btn.MouseLeave += (sender, e) => { img.SetResourceReference(Path.FillProperty, BrushKeys.Text); };
            }
            return btn;
        }
    }
    
}
