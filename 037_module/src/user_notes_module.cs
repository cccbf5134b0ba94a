/*
 * Hosts a sticky-note editor for one security inside a widget that an MEF-exported module creates.
 * The module builds a user_notes_Widget, whose security setter pushes the security into a single
 * stick_note_group. When that group is loaded it fills its panel with the security's notes, then
 * asks the quote provider for the security name so it can retitle the host window. The OK and
 * Cancel buttons both go through SaveNote, which writes the notes through StickyHelper, raises
 * CloseWindow and tells every IUpdateNote in the main window to refresh. The security must be set
 * before the group is loaded, because both loading and the title request read it.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.IO;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.UI.Controls;
using Weldalio.Core;
using WaterMarkTextBox = Weldalio.CompositeControl.WaterMarkTextBox;
using sticky_note = Weldalio.CompositeControl.sticky_note;
using StickyHelper = Weldalio.CompositeControl.StickyHelper;
using GridExtension = Weldalio.UI.Controls.GridExtension;
using ReplyData = Weldalio.Sdk.ReplyData;

namespace module
{
    public class stick_note_group : UserControl, ICloseWindow
    {
        public XmlDocument notes_xml = new XmlDocument();

        public Security _security;
        public Security security {
            get {
                return _security;
            }
            // A security reported as bad is replaced by a fixed fallback built from the market and
            // code literals below, so code reading the property afterwards gets the fallback
            // instead of the bad value.
            set {
                _security = value;
                if (_security.IsBad) {
                    _security = new Security(Market.Parse("USHI"), new Code("1A0001"));
                }
            }
        }

        DockPanel group_panel = new DockPanel();

        WaterMarkTextBox TxtDescription;
        Button ConfirmButton;
        DockPanel MainConfirmPanel;
        Button CancelButton;
        /// <summary>
        /// Set after the first SaveNote and never cleared, so each instance writes its notes at
        /// most once and later calls do nothing.
        /// </summary>
        bool IsSave = false;
        /// <summary>
        /// Holds the pending name request so on_unloaded can cancel it if the control leaves the
        /// tree before the reply arrives.
        /// </summary>
        Requestor requestor;

        public stick_note_group()
        {
            Unloaded += new RoutedEventHandler(on_unloaded);
            ScrollViewer parent = new ScrollViewer();
            string stock=DataService.Current.auth_info.UserAccount;
            parent.Content = group_panel;
            parent.Margin = new Thickness(2);

            // Two rows: the scrolling note panel takes all remaining height and the button bar
            // gets a fixed 50 pixels.
            Grid mainGrid = new Grid();
            GridExtension.SetBackgroundKey(mainGrid, "Brush.Control");
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
            // Built here in the constructor so TxtDescription already exists when the Loaded
            // handler passes it to StickyHelper.load_notes.
            DockPanel ConfirmPanel = InitConfirmPanel();
            DockPanel.SetDock(parent, Dock.Top);

            DockPanel.SetDock(ConfirmPanel, Dock.Bottom);
            Grid.SetColumn(parent, 0);
            Grid.SetColumn(ConfirmPanel, 0);
            Grid.SetRow(parent, 0);
            Grid.SetRow(ConfirmPanel, 1);
            mainGrid.Children.Add(parent);

            mainGrid.Children.Add(ConfirmPanel);
            Content = mainGrid;

            this.Loaded += new RoutedEventHandler(Stick_note_group_Loaded);
            this.PreviewKeyDown += new KeyEventHandler(Stick_note_group_PreviewKeyDown);
        }
        private void on_unloaded(object sender, RoutedEventArgs e) {
            if (requestor != null) {
                requestor.Cancel();
            }
        }
        
        void Stick_note_group_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }
        /// <summary>
        /// Resolves notes.xml next to the entry assembly, not next to this module's own assembly.
        /// </summary>
        private string get_notes_xml_path() {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "notes.xml");
        }

        public event CloseWindowHandle CloseWindow;

        void Stick_note_group_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing the last child assumes load_notes leaves at least one sticky_note in
            // group_panel; with an empty panel the index would be -1 and the line would throw.
            StickyHelper.load_notes(security, group_panel, TxtDescription);
            (group_panel.Children[group_panel.Children.Count - 1] as sticky_note).note_box.Focus();

            DoRequest(sender);
        }

        private void DoRequest(object sender)
        {
            Window parent_window = Window.GetWindow(sender as DependencyObject);
            if (parent_window != null)
            {
                // Filled with the security name as {0} and its code as {1}.
                string title_format = "股市便签 ({0}{1} Alt+Q 快速调用)";
                string correspond_title=string.Empty;

                (parent_window as WeldalioWindow).CaptionBar.Title.Margin = new Thickness(5,0,0,0);
                correspond_title = string.Format(Helpers.StickyNotesTitle, security.Code.ToString());
                // Checked only after the code has been formatted; a bad security sends no name
                // request and keeps the window's existing title.
                if (security.IsBad) {
                    return;
                }
                    requestor = DataService.Current.Provider.SendRequest(new RealtimeRequestArgs(security, QuoteField.security_name));
                    // When the reply arrives, the name field for this security is looked up; if it
                    // is absent the title stays as it was, and either way the requestor passed to
                    // the callback is cancelled afterwards.
                    requestor.DoneUI((Requestor requestor, ReplyData data) => {
                        RealtimeReplyData rrd = data as RealtimeReplyData;
                        GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
                        FieldValue value;
                        if (rrd.data[security].TryGetValue(QuoteField.security_name, out value)) {
                            string title = string.Format(title_format, value.ValueAs<string>(), security.Code.ToString());
                            parent_window.Title = title;
                            (parent_window as WeldalioWindow).SetTitleContent(title);
                        }
                        requestor.Cancel();
                        requestor = null;
                    });
                
            }
        }
        /// <summary>
        /// 初始化取消,保存部分
        /// </summary>
        /// <returns></returns>
        private DockPanel InitConfirmPanel()
        {
            // LastChildFill is off and every child docks right, so the first child added sits
            // rightmost; reading left to right, the bar shows the label, the text box, OK and then
            // Cancel.
            MainConfirmPanel = new DockPanel(){ LastChildFill=false, Height=40, VerticalAlignment=VerticalAlignment.Center};
            ConfirmButton = new OkButton(){Margin=new Thickness(5)};
            ConfirmButton.Click += new RoutedEventHandler(ConfirmButton_Click);
            CancelButton = new DialogButton("Common.DialogCancel") { Margin = new Thickness(5, 5, 20, 5) };
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            Label label;
                label = new Label() { Content = "文字标记：", VerticalAlignment = VerticalAlignment.Center };
                TxtDescription = new WaterMarkTextBox("Common.MaxTwoChar") { Width = 90, Height = 28, Margin = new Thickness(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
                TextBoxExtension.SetBackgroundKey(TxtDescription.tb_main, "user_notes_background");
                TxtDescription.tb_main.SetResourceReference(TextBoxBase.CaretBrushProperty, "Brush.Macro");
                UserControlExtension.SetBackgroundKey(TxtDescription, "user_notes_background");
                
                // The text mark saved with the notes is limited to two characters.
                TxtDescription.tb_main.MaxLength = 2;
                DockPanel.SetDock(CancelButton,Dock.Right);
                DockPanel.SetDock(ConfirmButton, Dock.Right);
                DockPanel.SetDock(TxtDescription, Dock.Right);
                DockPanel.SetDock(label, Dock.Right);
                MainConfirmPanel.Children.Add(CancelButton);
                MainConfirmPanel.Children.Add(ConfirmButton);
                MainConfirmPanel.Children.Add(TxtDescription);
                MainConfirmPanel.Children.Add(label);
            return MainConfirmPanel;
        }
        /// <summary>
        /// 取消便签事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(sender as DependencyObject);
            // Tag is set to IsConfirm first, so the window stays open only if code run during the
            // save replaces it with the string true.
            window.Tag = "IsConfirm";
            // Offers to save only when GetIsTip reports a change; any answer other than yes closes
            // the window without saving.
            if (GetIsTip()) {
                bool? isClosed = Helpers.TipIsClose("该日记暂未保存，是否保存？");
                if (isClosed == true) {
                    SaveNote(sender);
                }
            }
            if (window.Tag == null || (string)window.Tag != "true") {
                window.Close();
            }
        }

        /// <summary>
        /// The note window's save: this older note group saves without a check, so a save is
        /// always taken.
        /// </summary>
        System.Threading.Tasks.Task<bool> ICloseWindow.SaveNote(object sender) {
            // The returned task is already complete and always true, even when IsSave made
            // SaveNote do nothing.
            SaveNote(sender);
            return System.Threading.Tasks.Task.FromResult(true);
        }

        public void SaveNote(object sender) {
            if (!IsSave) {
                // Writes the notes together with the two-character mark for the current security.
                StickyHelper.save_notes(security, TxtDescription.Text, group_panel);
                //更新便签专用---start
                if (CloseWindow != null && CloseWindow.GetInvocationList().Count() != 0)
                {
                    CloseWindow(true);
                }
                // Every IUpdateNote found in the main window's visual tree is refreshed so that
                // other views show the saved notes.
                var list = Helpers.find_visual_children<IUpdateNote>(Application.Current.MainWindow);
                foreach (var item in list)
                {
                    item.UpdateNote();
                }

                IsSave = true;
            }
        }
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Image GetResImage(string path)
        {
            // The path is appended to BaseDirectory by plain concatenation, so it must be relative
            // with no leading separator, for example images\x.png.
            BitmapImage bitmap = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + path));
            return new Image() { Source = bitmap };
        }
        /// <summary>
        /// 确定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(sender as DependencyObject);
            window.Tag = "IsConfirm";
            SaveNote(sender);
            if (window.Tag == null || (string)window.Tag != "true")
            {
                window.Close();
            }
        }

        /// <summary>
        ///是否需要提示关闭
        /// </summary>
        /// <returns></returns>
        public bool GetIsTip()
        {
            // Every child must be a sticky_note; a collapsed note counts as a change that needs
            // the save prompt.
            foreach (var item in group_panel.Children) {
                if ((item as sticky_note).Visibility == Visibility.Collapsed) {
                    return true;
                }
            }
            // Otherwise a prompt is needed only when the last note has text; with no collapsed
            // notes and a blank last note, such as a fresh empty note, closing is silent.
            return !string.IsNullOrEmpty((group_panel.Children[group_panel.Children.Count - 1] as sticky_note).note_box.Text);
        }
    }

    
    /// <summary>
    /// Owns exactly one stick_note_group, created together with the widget, and forwards security
    /// changes to it.
    /// </summary>
    public class user_notes_Widget : Widget, ISecuritySettable
    {
        public Security _security;
        stick_note_group _stick_note_group = new stick_note_group();

        #region ISecuritySettable 成员

        /// <summary>
        /// The interface property and the public property share one backing field and one setter,
        /// so both reach the note group.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            get { 
                return _security; 
            }

            set { 
                _security = value;
                _stick_note_group.security = value;
            }
        }

        #endregion

        public user_notes_Widget(ViewableModule parent_module)
            : base(parent_module)
        {
        }


        public override WidgetLayout CreateDefaultLayout()
        {
            // Each call returns a layout that holds the same stick_note_group instance.
            return new WidgetLayout()
            {
                Content = _stick_note_group,
            };
        }

        /// <summary>
        /// Market changes and data feed start and stop do nothing here; the group sends its own
        /// name request when it is loaded.
        /// </summary>
        public override void MarketChanged(string market)
        {
            
        }
        public override void StartDataFeed()
        {

        }
        public override void StopDataFeed()
        {
        }


    }

    /// <summary>
    /// Exported through MEF as a ViewableModule so the host can discover it.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class user_notes_module : ViewableModule {

        public user_notes_module()
        {
        }

        public override ModuleKey key
        {
            get {
                return InternalKeys.StickyNotes; 
            }
        }

        /// <summary>
        /// Each call builds a new widget and therefore a new note group.
        /// </summary>
        public override Widget CreateWidget()
        {
            return new user_notes_Widget(this);
        }
    }
}
