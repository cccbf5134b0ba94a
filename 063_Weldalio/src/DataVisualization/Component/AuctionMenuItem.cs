/*
 * Adds a context-menu entry for the auction display of the trend chart, with three child items for
 * auto, show and hide. Opening the menu stores the security and shows the entry only for a
 * supported security on the trend period. When the entry becomes visible, the child matching
 * TrendConfig.BeforeAuctionType is ticked. A click ticks its item, saves the new type to
 * TrendConfig and sends it through AuctionChangedCommand. The same command is also reached from
 * AuctionType events on the shared aggregator and from a RightMenuItemPrefabUpdated notification,
 * which resends the saved type.
 */
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;

namespace Weldalio.DataVisualization.Component
{
    public class AuctionMenuItem : MenuItem, IMenuItem, IChartFunction
    {
        public bool IsNeedReverseNotify
        {
            get;
            set;
        }

        #region IChartFunction
        public event ChartNotifyHostEventHandler NotifyHostEvent;


        public ITrendOuterDataProvider trendDataCollection
        {
            get;
            set;
        }


        public ICandleOuterDataProvider candleDataCollection
        {
            get;
            set;
        }


        public ITickOuterDataProvider tickDataCollection
        {
            get;
            set;
        }

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public ComponentType componentType { get; }


        /// <summary>
        /// Resource key for the header; the constructor writes it back through HeaderTextKey so
        /// that the setter applies the text.
        /// </summary>
        private string _HeaderTextKey = "Charting.Acution";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        #endregion

        public Security security { get; set; } = Security.BadSecurity;
        public bool isTool { get; set; }

        /// <summary>
        /// RightMenuItemPrefabUpdated is the only event listed, and OnNotifyCustomizedEvent acts on
        /// it alone.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
            {
                EventType.RightMenuItemPrefabUpdated,
            };

        /// <summary>
        /// Holds the children in the order auto, show, hide; AuctionMenuItem_IsVisibleChanged picks
        /// by index 0, 1 and 2, so the Add order must stay in step with those indexes.
        /// </summary>
        private readonly List<MenuItem> AuctionMenuList = new List<MenuItem>();
        public AuctionMenuItem()
        {
            var Acution_auto_hide = new MenuItem();
            var Acution_show = new MenuItem();
            var Acution_hide = new MenuItem();
            AuctionMenuList.Add(Acution_auto_hide);
            AuctionMenuList.Add(Acution_show);
            AuctionMenuList.Add(Acution_hide);

            Acution_auto_hide.set_header_text("Charting.AcutionAutoHide");
            Acution_show.set_header_text("Charting.AcutionShow");
            Acution_hide.set_header_text("Charting.AcutionHide");

            Items.Add(Acution_auto_hide);
            Items.Add(Acution_show);
            Items.Add(Acution_hide);

            // Assigning the field back to the property runs the setter, which sets the header text
            // from the key.
            HeaderTextKey = _HeaderTextKey;
            // The handlers are attached to PreviewMouseDown, so they run on the press itself
            // rather than on a Click.
            Acution_auto_hide.PreviewMouseDown += Acution_auto_hide_Click;
            Acution_show.PreviewMouseDown += Acution_show_Click;
            Acution_hide.PreviewMouseDown += Acution_hide_Click;
            IsVisibleChanged += AuctionMenuItem_IsVisibleChanged;

            // The handler is static and shared by every instance, so the Contains check keeps a
            // second menu from subscribing it again and sending each change twice.
            if (!AggregatorInstance.EventAggregator.Contains<AuctionType>(AuctionTypeChanged))
                AggregatorInstance.EventAggregator.Subscribe<AuctionType>(AuctionTypeChanged);

            SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private static void AuctionTypeChanged(AuctionType auctionType) => AuctionSet(EventType.ActionSet, auctionType, true);

        /// <summary>
        /// Wraps the type and the user flag into AuctionSetArgs, always tagged with the trend chart
        /// type, and runs AuctionChangedCommand with the main window as target; the event type
        /// passed in travels in the tuple unchanged.
        /// </summary>
        public static void AuctionSet(EventType type, AuctionType state, bool SetByUser)
        {
            var auctionArgs = new AuctionSetArgs
            {
                BeforeAuctionType = state,
                SetByUser = SetByUser,
                ChartType = AuctionSetChartType.AuctionSetChartTypeTrend,
            };
            var action = new Tuple<EventType, AuctionSetArgs>(type, auctionArgs);
            ConsoleCommands.AuctionChangedCommand.command.Execute(action, Application.Current.MainWindow);
        }

        /// <summary>
        /// Resends the saved TrendConfig value with EventType.AuctionSet and SetByUser false,
        /// unlike the clicks, which send ActionSet with true.
        /// </summary>
        private static void SetAuctionState()
        {
            AuctionSet(EventType.AuctionSet, TrendConfig.BeforeAuctionType, false);
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.RightMenuItemPrefabUpdated)
            {
                SetAuctionState();
            }
        }

        public void RemoveComponent()
        {
        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {

        }


        /// <summary>
        /// Keeps the security and shows the entry only when the security supports auctions and the
        /// period is trend; a change to Visible fires AuctionMenuItem_IsVisibleChanged.
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            var show = FutureHelper.IsAuctionSupportedBySecurity(security) && period.Equals(Periods.trend);
            Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void AuctionMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on becoming visible; an AuctionType other than enable or disable, such as
            // auto, leaves index 0 ticked.
            if ((bool)e.NewValue)
            {
                var checkedItem = AuctionMenuList[0];
                if (TrendConfig.BeforeAuctionType == AuctionType.enable)
                {
                    checkedItem = AuctionMenuList[1];
                }
                else if (TrendConfig.BeforeAuctionType == AuctionType.disable)
                {
                    checkedItem = AuctionMenuList[2];
                }
                HandleMenuItemChecked(checkedItem);
            }
        }

        /// <summary>
        /// Radio-style: ticks the sender and clears the other two; a sender that is not a MenuItem
        /// changes nothing.
        /// </summary>
        private void HandleMenuItemChecked(object sender)
        {
            if (sender is MenuItem menuItem)
            {
                foreach (MenuItem item in AuctionMenuList)
                {
                    item.IsChecked = item == menuItem;
                }
            }
        }

        /// <summary>
        /// Each of the three click handlers follows the same order: report the click, tick the
        /// item, store the type in TrendConfig, then send it as a user change.
        /// </summary>
        private void Acution_auto_hide_Click(object sender, RoutedEventArgs e)
        {
            // isTool picks the label placed fourth in the reported string path.
            WeldalioBratenor.Current.SendActionNew(25205, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", isTool ? "工具" : "右键菜单", "集合竞价", "自动");
            HandleMenuItemChecked(sender);
            TrendConfig.BeforeAuctionType = AuctionType.auto;
            AuctionSet(EventType.ActionSet, AuctionType.auto, true);
        }

        private void Acution_show_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25205, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", isTool ? "工具" : "右键菜单", "集合竞价", "显示");
            HandleMenuItemChecked(sender);
            TrendConfig.BeforeAuctionType = AuctionType.enable;
            AuctionSet(EventType.ActionSet, AuctionType.enable, true);
        }

        private void Acution_hide_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25205, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", isTool ? "工具" : "右键菜单", "集合竞价", "隐藏");
            HandleMenuItemChecked(sender);
            TrendConfig.BeforeAuctionType = AuctionType.disable;
            AuctionSet(EventType.ActionSet, AuctionType.disable, true);
        }
    }
}
