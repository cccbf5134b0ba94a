/*
 * Shows a security grid whose list of securities is refreshed every 8 seconds from a realtime
 * data-center request. The constructor creates and configures an inner grid widget and makes it
 * this widget's Child. StartDataFeed starts the timer and also runs one request at once. Each
 * request takes the codes from the reply and hands them to the grid on the UI thread. StopDataFeed
 * stops the timer.
 */
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Linq;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataModel.Business;
using Weldalio.Context;
using System.Threading.Tasks;
using System;
using IBlockSettable = Weldalio.Context.IBlockSettable;

namespace Weldalio.NanoApps.LegacyPages
{
    public class LimitupWidget : Widget
    {
        public LimitupWidget(ViewableModule parentmodule) :base(parentmodule)
        {
            // The created widget must implement every interface cast to below, or `as` yields null
            // and the member access throws.
            widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            (widget as IGotoMainWindow).IsgotoMainWindow = true;
            widget.CastGroup = WidgetGroups.InLayout;

            (widget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.CustomizedGrid, string.Empty));


            (widget as IBlockSettable).Block = Blocks.MarketView_ZTGG;

            (widget as IBoardTypeSettable).SetDefaultFields(QuoteFields.rise_percentage, SortOrder.Desc);
            Child = widget;
        }

        /// <summary>
        /// Always reports true, and any assignment is discarded.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        /// <summary>
        /// Market changes are ignored, because the securities come only from the request below.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Restarting the feed stops the earlier timer first, so only one timer keeps firing
            // requests.
            if(sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }

            sub_timer = new Timer(8000);
            // Elapsed runs off the UI thread, so errors are caught and logged here rather than
            // lost.
            sub_timer.Elapsed += async (sender, e) =>
            {
                try
                {
                    await do_request();
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Error("LimitupWidget.do_request:" + ex.Message, true);
                }
            };

            sub_timer.Start();

            do_request();
        }



        public override void StopDataFeed()
        {
            if (sub_timer != null)
            {
                sub_timer.Stop();
                sub_timer = null;
            }
        }






        async Task do_request()
        {
            var qrequest = new List<string>();
            qrequest.Add("33()");
            qrequest.Add("17()");
            qrequest.Add("22()");
            var request = await NewProtocol.DataCenter.RequestStatSelectRealtimeV3(qrequest, "1073876040");
            var result = new RealtimeReplyDataV3(request);
            var quotedata = result.data;
            // The codes are the keys of the reply's data map.
            var CodeList = quotedata.Keys.ToList();
            // The grid is a UI element, so it is updated through the application dispatcher.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                (widget as ILocalSecuritiesSettable).OnlySetSecurities(CodeList);
            }));
        }
        /// <summary>
        /// Null while the feed is stopped.
        /// </summary>
        Timer sub_timer;

        /// <summary>
        /// The same instance is set as Child.
        /// </summary>
        Widget widget;



    }
}
