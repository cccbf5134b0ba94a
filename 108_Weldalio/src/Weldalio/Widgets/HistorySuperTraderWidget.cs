/*
 * Wraps one SuperTraderPage, shown as the widget's child. Each date, security, show-type,
 * auction-mode and refresh call is passed straight to that page. The page then spreads the setting
 * to its own panels. The data-feed overrides here do no work.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;

namespace Weldalio.Widgets
{
    public class HistorySuperTraderWidget : Widget, IHistorySuperTrader, IHistorySuperTraderRefresh, IBidCountShowTypeSettable, IAuctionTypeSettable
    {
        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor installs it
        /// as Child.
        /// </summary>
        private readonly SuperTraderPage page = new SuperTraderPage();

        public override bool isLogicSealMember { get; set; }

        public HistorySuperTraderWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = page;
        }

        /// <summary>
        /// Reads and writes go straight to the page, which sends every new value to its bid-count
        /// panels.
        /// </summary>
        public Weldalio.Sdk.bid_count_show_type? FixedShowType
        {
            get
            {
                return page.FixedShowType;
            }
            set
            {
                page.FixedShowType = value;
            }
        }

        /// <summary>
        /// The page treats the first assignment from null as not made by the user.
        /// </summary>
        public bool? IsShowAution
        {
            get
            {
                return page.IsShowAution;
            }
            set
            {
                page.IsShowAution = value;
            }
        }

        public void ChangeDate(DateTime time, bool islatest)
        {
            page.ChangeDate(time, islatest);
        }

        public void ChangeSecurity(Security security)
        {
            page.ChangeSecurity(security);
        }

        public override void MarketChanged(string market)
        {

        }

        public override void StartDataFeed()
        {

        }

        public void StartRefreshData()
        {
            page.StartRefreshData();
        }


        public override void StopDataFeed()
        {

        }
    }

}
