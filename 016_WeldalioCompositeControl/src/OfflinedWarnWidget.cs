/*
 * Builds a tooltip-style panel listing a connection status row for each of three server sessions,
 * followed by a reconnect indicator and an optional button row. The constructor creates the three
 * WarnPanel rows, keeps them in PanelList for lookup by session name and stacks them in a
 * DockPanel. Callers then fetch a row with GetItemPanel and change its IsConnected or call
 * SetData. SetContent switches between the reconnect view and a prompt whose switch button raises
 * IEApplying.
 */
namespace Weldalio.CompositeControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;

    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.Sdk.Controls;
    using static Weldalio.Sdk.NewProtocol;

    /// <summary>
    /// Session keys shared by the widget and WarnPanel: the same strings are stored as ServerName,
    /// matched by GetItemPanel and mapped to display text in the ServerName setter.
    /// </summary>
    public sealed class SessionTypes
    {
        public const string M_hqMain = "M_hqMain";
        public const string M_hqVice = "M_hqVice";
        public const string M_hqOther = "M_hqOther";
    }

    /// <summary>
    /// Alert of network status
    /// </summary>
    public class OfflinedWarnWidget : UserControl, TipTitlePresentable
    {
        #region Fields
        /// <summary>
        /// Root layout; LastChildFill false keeps the bottom button row at its natural size instead
        /// of stretching it.
        /// </summary>
        DockPanel MainDoc = new DockPanel() { LastChildFill = false };

        public System.Collections.Generic.Dictionary<string, WarnPanel> PanelDic = new System.Collections.Generic.Dictionary<string, WarnPanel>();

        public System.Collections.Generic.List<WarnPanel> PanelList = new System.Collections.Generic.List<WarnPanel>();

        #endregion

        #region Constructor
        #endregion

        #region Methods
        /// <summary>
        /// These field initializers run before the constructor body, which is what lets the
        /// constructor's SetContent call use lab, btnDock and panel.
        /// </summary>
        Label lab = new Label() { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 5) };

        DockPanel btnDock = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 5, 0, 0) };

        StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Bottom };

        public OfflinedWarnWidget()
            : base()
        {
            #region Widget
            // Starts in the reconnect view with the default title.
            this.SetContent(TipContentType.Original);

            var hevomain = new WarnPanel() { ServerName = SessionTypes.M_hqMain, Margin = new Thickness(12, 0, 0, 0) };
            var heuvice = new WarnPanel() { ServerName = SessionTypes.M_hqVice, Margin = new Thickness(12, 0, 0, 0) };
            var hevother = new WarnPanel() { ServerName = SessionTypes.M_hqOther, Margin = new Thickness(12, 0, 0, 0) };

            PanelList.Add(hevomain);
            PanelList.Add(heuvice);
            PanelList.Add(hevother);
            // In this mode only the main session row is shown. The other two stay in PanelList, so
            // HasOfflined and GetItemPanel still see them.
            if (Weldalio.Sdk.NewProtocol.DataCenter.IsV2Overwritten)
            {
                heuvice.Visibility = Visibility.Collapsed;
                hevother.Visibility = Visibility.Collapsed;
            }

            Rectangle rect = new Rectangle() { Height = 1, Margin = new Thickness(5, 10, 5, 0) };

            rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.L2);
            rect.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.L2);

            BusyBox busyBox = new BusyBox()
            {
                Margin = new Thickness(10, 5, 10, 5),
                Width = 20,
                Height = 30,
                Content = new WeldalioIcon("Wait"),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Label ll = new Label() { VerticalAlignment = VerticalAlignment.Center };
            ll.SetContentKey("Common.Offlined.ReConnect");
            panel.Children.Add(busyBox);
            panel.Children.Add(ll);

            // Docking order sets the vertical order: title, the three session rows, a one-pixel
            // divider, the reconnect indicator, then the button row at the bottom.
            MainDoc.AddChild(lab, Dock.Top);

            MainDoc.AddChild(hevomain, Dock.Top);
            MainDoc.AddChild(heuvice, Dock.Top);
            MainDoc.AddChild(hevother, Dock.Top);

            MainDoc.AddChild(rect, Dock.Top);
            MainDoc.AddChild(panel, Dock.Top);

            MainDoc.AddChild(btnDock, Dock.Bottom);


            this.Padding = new Thickness(10, 10, 10, 0);
            this.Content = MainDoc;
            #endregion
        }

        /// <summary>
        /// Get the corresponding warn panel of server
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public WarnPanel GetItemPanel(string key)
        {
            // Returns the first row whose ServerName exactly equals key. An unknown key yields a
            // fresh WarnPanel that is neither in PanelList nor shown, so changes made to it have
            // no visible effect.
            var target = this.PanelList.Find((item) =>
            {
                return item.ServerName == key;
            });
            if (target != null)
                return target;
            else
                return new WarnPanel();
        }

        public bool HasOfflined()
        {
            // Returns true as soon as any row in PanelList, hidden or not, reports disconnected.
            // New rows start connected, so a fresh widget returns false.
            foreach (var item in PanelList)
                if (!item.IsConnected)
                    return true;
            return false;
        }

        public void SetContent(TipContentType type = TipContentType.Original)
        {
            // Every call first resets to the reconnect view with an empty button row, so switching
            // back and forth never stacks extra buttons. A type with no case below keeps this
            // reset view and the previous title.
            this.btnDock.Visibility = Visibility.Collapsed;
            this.panel.Visibility = Visibility.Visible;
            btnDock.Children.Clear();

            switch (type)
            {
                case TipContentType.Original:
                    lab.SetContentKey("Common.Offlined.title");
                    return;
                case TipContentType.IESettingsChanged:
                    this.panel.Visibility = Visibility.Collapsed;
                    this.btnDock.Visibility = Visibility.Visible;

                    lab.Content = "网络配置发生变化，是否切换？";
                    var yes = new NomalBtn() { Content = "切换" };
                    // Adding the event's current delegate copies the handlers attached so far.
                    // Handlers attached to IEApplying after this call are not run by this button,
                    // and if none were attached, the click does nothing.
                    yes.Click += IEApplying;

                    btnDock.AddChild(yes, Dock.Right);
                    return;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// IE网络配置改变，应用设置
        /// </summary>
        public event RoutedEventHandler IEApplying;
        #endregion
        #region Override

        #endregion

        #region Properties
        /// <summary>
        /// HasOfflined decides from the rows' IsConnected, not from this stored value.
        /// </summary>
        bool _IsOnline;
        public bool IsOnLine
        {
            get { return _IsOnline; }
            set { _IsOnline = value; }
        }
        #endregion
    }
    #region WarnPanel Class
    /// <summary>
    /// WarnPanel in OfflinedWarnWidget
    /// </summary>
    public class WarnPanel : UserControl
    {
        #region Fields
        Label IconLab = new Label() { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };

        Label NameLab = new Label() { Margin = new Thickness(5, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
        Label StatusLab = new Label();

        string _ServerName = "none";

        #endregion

        #region Constructor
        /// <summary>
        /// Lays out icon, name and status from left to right. Setting IsConnected to true gives
        /// each new row the online text, colour and icon.
        /// </summary>
        public WarnPanel()
            : base()
        {
            var presenter = new DockPanel() { LastChildFill = false };
            presenter.AddChild(IconLab, Dock.Left);
            presenter.AddChild(NameLab, Dock.Left);
            presenter.AddChild(StatusLab, Dock.Left);

            this.IsConnected = true;
            this.Content = presenter;
        }

        #endregion
        #region Methods
        /// <summary>
        /// Sets icon, name, status text and colour in one call. A later IsConnected assignment
        /// replaces the icon, status and colour again but keeps the name.
        /// </summary>
        public void SetData(string iconkey, string name, string statusStr, string brushKey)
        {
            IconLab.Content = new WeldalioIcon(iconkey);
            NameLab.Content = name;
            StatusLab.Content = statusStr;
            StatusLab.SetForegroundKey(brushKey);
        }
        #endregion

        #region Properties
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                // value.Equals throws NullReferenceException for null. A name matching none of the
                // three keys is still stored, but the name label keeps its previous content.
                if (value.Equals(SessionTypes.M_hqMain))
                {
                    this.NameLab.SetContentKey("Common.Offlined.M_hqMain");
                }
                else if (value.Equals(SessionTypes.M_hqVice))
                {
                    this.NameLab.SetContentKey("Common.Offlined.M_hqVice");
                }
                else if (value.Equals(SessionTypes.M_hqOther))
                {
                    this.NameLab.SetContentKey("Common.Offlined.M_hqOther");
                }

                _ServerName = value;
            }
        }

        bool _IsConnected;
        public bool IsConnected
        {
            get { return _IsConnected; }
            set
            {
                // The labels are refreshed on every assignment, even when the value is unchanged.
                _IsConnected = value;
                if (value)
                {
                    StatusLab.SetContentKey("Common.Offlined.Onlined");
                    StatusLab.SetForegroundKey(BrushKeys.C2);
                    IconLab.Content = new WeldalioIcon("DrawingGroup.Connected");
                }
                else
                {
                    StatusLab.SetContentKey("Common.Offlined.Offlined");
                    StatusLab.SetForegroundKey(BrushKeys.DataRise);
                    // The disconnected icon gets an explicit 16 by 16 size, while the connected
                    // icon keeps its default size.
                    IconLab.Content = new WeldalioIconConst("DrawingGroup.Disconnected") { Height = 16, Width = 16 };
                }

            }
        }
        #endregion
    }
    #endregion
}
