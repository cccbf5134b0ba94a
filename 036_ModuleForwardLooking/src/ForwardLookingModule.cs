/*
 * Registers a viewable module through MEF and builds a widget that fetches a calendar feed over
 * HTTP and hands the reply to an InfoPanel for display. The reply callback writes into the panel
 * that CreateDefaultLayout creates, so the layout must exist before StartDataFeed sends the
 * request. Each new request first cancels the one still tracked in requestor, and StopDataFeed
 * cancels it and clears the field.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Core;

namespace Module.ForwardLooking
{
    /// <summary>
    /// The Export attribute lets MEF discover this class under the ViewableModule contract.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class ForwardLookingModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.ForwardLooking; }
        }

        public override Widget CreateWidget()
        {
            // Each call builds a fresh widget with this module as its parent.
            return new ForwardLookingWidget(this);
        }
    }

    public class ForwardLookingWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Starts as Security.BadSecurity and changes only through the security setter below.
        /// </summary>
        Security _security = Security.BadSecurity;

        private void do_request()
        {
            // Cancels any request still tracked before sending a new one. The new request is
            // tracked in requestor so it can be cancelled later.
            if (requestor != null)
            {
                requestor.Cancel();
            }

            var args = new http_RequestArgs("http://zx.10jqka.com.cn/hotblock/api/calendar");

            requestor = DataService.Current.Provider.SendRequest(args)
                       .DoneUI((__, da) => 
                       {
                           try
                           {
                               // The reply is cast to http_ReplyData before parsing; any exception
                               // from the panel is swallowed here, so a bad reply never reaches
                               // the framework.
                               panel.GetInfoData(da as http_ReplyData);
                           }
                           catch
                           {
                           }
                       
                       });
        }

        InfoPanel panel;
        public  Requestor requestor;

        public ForwardLookingWidget(ViewableModule parent_module) : base(parent_module)
        {
        }

        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Equal values and null or bad ones are ignored, so the last valid security stays
                // in place.
                if (_security == value) return;

                if (Security.IsNullOrBad(value)) return;

                _security = value;
            }
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            panel = new InfoPanel();

            return new WidgetLayout
            {
                Content = panel
            };
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Calling this again while a request is pending cancels that request first.
            do_request();
        }

        public override void StopDataFeed()
        {
            if (requestor != null)
            {
                requestor.Cancel();

                // Clearing the field after cancelling leaves the next do_request nothing to
                // cancel.
                requestor = null;
            }
        }
    }
}
