using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.BidAskBoard;
using FullSpeedBoard = Weldalio.Plugins.FullSpeedBoard;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The bid/ask board widget's members that its other parts call: its constructor (the
    /// parts that its fields name, the timers, the layout; SetFields lays the board out and reads the menus' states),
    /// the limit rows' texts and tags, the full-speed sides' owner (089's FullSpeedBoard, shared with 089's plug-in).
    /// </summary>
    public partial class NewBidAskBoardWidget : IFullSpeedBoardOwner
    {
        public NewBidAskBoardWidget(ViewableModule module)
            : base(module)
        {
            main_panel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Stretch };
            ask_panel = new DockPanel { Name = "AskPanel", Visibility = Visibility.Visible };
            bid_panel = new DockPanel { Name = "bidPanel", Visibility = Visibility.Visible };
            ShirinkPanel = new DockPanel { Name = "ShirinkPanel", Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center };
            BidShirinkPanel = new DockPanel { Name = "BidShirinkPanel", Visibility = Visibility.Collapsed, VerticalAlignment = VerticalAlignment.Center };
            Shrink_LeftImage = new Label();
            BidShrink_LeftImage = new Label();
            ask_LeftImage = new Label { Visibility = Visibility.Collapsed };
            bid_LeftImage = new Label { Visibility = Visibility.Collapsed };
            commission_line = new DockPanel { LastChildFill = false };
            ask_line = new Polygon();
            bid_line = new Polygon();
            lbl_First_Three_Tip = new ShowTipTextBlock();
            Bidlbl_First_Tip = new ShowTipTextBlock();
            lbl_second_Three_Tip = new Label();
            lbl_third_Three_Tip = new Label();
            lbl_Forth_Three_Tip = new Label();
            lbl_Fifth_Three_Tip = new Label();
            Bidlbl_second_Three_Tip = new Label();
            Bidlbl_third_Three_Tip = new Label();
            Bidlbl_Forth_Three_Tip = new Label();
            Bidlbl_Fifth_Three_Tip = new Label();
            Level2DetialIconLab = new Label();
            Level2CountLab = new Label();
            NormalDetialIconLab = new Label();
            Level2Dock = new DockPanel();
            WTMXBtn = new WindowButton();
            DetailMenuItem = new MenuItem();
            show_money_item = new MenuItem();
            five_count_item = new MenuItem();
            ten_count_item = new MenuItem();
            n_count_item = new MenuItem();
            full_price_item = new MenuItem();
            BoardMenuManager = BidAskBoardContextMenuManager.Instance;
            fullSpeedAsk = new FullSpeedBoard { Name = "FullSpeedBoardAsk", BidAskBoard = this, IndexSorting = Index_sorting.discending };
            fullSpeedBid = new FullSpeedBoard { Name = "FullSpeedBoardBid", BidAskBoard = this, IndexSorting = Index_sorting.ascending };
            QuickTip = new BidQuickTip();
            _syc = new object();
            push_jobs = new List<DataPushJob>();
            cache = new FiveHundredCaches();
            list_current_fields = new List<QuoteField>(BidAskConstDefine.ask_price_filed_id);
            list_current_fields.AddRange(BidAskConstDefine.ask_count_filed_id);
            list_current_fields.AddRange(BidAskConstDefine.bid_price_filed_id);
            list_current_fields.AddRange(BidAskConstDefine.bid_count_filed_id);
            list_current_fields.Add(QuoteFields.rise_percentage);
            list_current_fields.Add(QuoteFields.RiseLimitState);

            _iwencai_timer = new Timer(2000);
            _iwencai_timer.Elapsed += TimerIwencaiDoTryEventHandler;
            _timer = new Timer(8000);
            _timer.Elapsed += _timer_elapsed;
            _timer_Result = new Timer(30000);
            _timer_Result.Elapsed += _timer_Result_elapsed;

            Content = CreateDefaultLayout();
        }

        #region full-speed sides

        public bool IfShowEllipse { get; set; }

        public double MouselocateX { get; set; }

        public double MouselocateY { get; set; }

        private Security _markerSecurity;

        public void TransferTitleEvent(Security security)
        {
            _markerSecurity = security;
        }

        /// <summary>A full-speed level's marker: its orders show at the pressed point (FullSpeedBoard.ShowMarkerDetail).</summary>
        public void TransferEvent(object[] context)
        {
            if (IfShowEllipse && FullSpeedBoard.ShowMarkerDetail(this, fullSpeedAsk, _markerSecurity ?? Security, context, new Point(MouselocateX, MouselocateY)))
            {
                IfShowEllipse = false;
            }
        }

        IFullSpeedQuickTip IFullSpeedBoardOwner.GetQuickTip() => GetQuickTip();

        #endregion

        #region limit rows

        /// <summary>The limit rows' texts (change_status_self): the sealed order's money, its share of the day's volume and of the outstanding shares.</summary>
        private string SingleLetter_Price { get; set; }

        private string SingleLetter_ClosingColume { get; set; }

        private string SingleLetter_OutStanding_Shares { get; set; }

        /// <summary>The tags that mark a side locked at its limit (change_status_self shows and hides them).</summary>
        private readonly Label UpperLimitTag = new Label { Visibility = Visibility.Collapsed };

        private readonly Label LowerLimitTag = new Label { Visibility = Visibility.Collapsed };

        /// <summary>The bars of what traded at the limit and of the turnover rate, one pair a side.</summary>
        private readonly HorizonStatus HorizonAsk = new HorizonStatus { Visibility = Visibility.Collapsed };

        private readonly HorizonStatus HorizonBid = new HorizonStatus { Visibility = Visibility.Collapsed };

        private readonly HorizonStatus HorizonTurnoverrateAsk = new HorizonStatus { Visibility = Visibility.Collapsed };

        private readonly HorizonStatus HorizonTurnoverrateBid = new HorizonStatus { Visibility = Visibility.Collapsed };

        /// <summary>What the limit rows' updates (its other part) read: the board, the quote's fields and the row texts.</summary>
        private sealed partial class cv
        {
            internal NewBidAskBoardWidget dgy;
            internal IReadOnlyDictionary<Field, object> dic;
            internal object current_SingleLetter_Price;
            internal object SingleLetter_ClosingColume;
            internal object SingleLetter_OutStanding_Shares;
            internal object LowerTransactionCount;
        }

        #endregion
    }
}
