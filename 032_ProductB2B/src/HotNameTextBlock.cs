/*
 * Text block that shows a security's name: setting security requests only the security_name
 * realtime field and writes the localized result into Text. It registers with
 * ThemeLanguageEventManager on construction, and each theme or language event triggers the same
 * request again while the control is visible. CastGroup always reports InLayout, while
 * SecondCastGroup is a settable value defaulting to Standalone.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Product.B2B
{
    public class HotNameTextBlock : Hotnametext,ISecuritySettable,IGroupable,ISecondCastGroup,IWeakEventListener
    {
        Security _se = null;
        private List<QuoteField> _fields = new List<QuoteField> { QuoteFields.security_name };

        public HotNameTextBlock()
        {
            // Registration goes through the IWeakEventListener interface, so ReceiveWeakEvent
            // below is the callback for theme and language changes.
            ThemeLanguageEventManager.AddListener(Theme.current, this);
        }

        public Security security
        {
            get
            {
                return _se;
            }
            set
            {
                // Assigning the same security again sends no request.
                if (_se == value) return;
                _se = value;
                doSecurityRequest();            
            }
        }

        private async void doSecurityRequest()
        {
            var responses = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(_se, _fields);
            var realtime_reply = new RealtimeReplyData(responses);
            // The reply is copied into RealtimeReplyData before the response object is reset.
            responses.Reset();
            // A reply with no entry for this security leaves Text at its previous value.
            if (!realtime_reply.data.ContainsKey(_se))
            {
                return;
            }
            string data = realtime_reply.data[_se][QuoteFields.security_name].ValueAsString();
            this.Text = Helpers.GetCNString2LanguageString(data);
        }
        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
        public WidgetGroup SecondCastGroup
        {
            get
            {
                return _SecondCastGroup;
            }
            set
            {
                _SecondCastGroup = value;
            }
        }

        public WidgetGroup CastGroup
        {
            get
            {
                // The getter always returns InLayout and the setter discards its value.
                return WidgetGroups.InLayout;
            }
            set
            {
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            try
            {
                if (managerType == typeof(ThemeLanguageEventManager))
                {
                    // A hidden control skips the refetch.
                    if (this.IsVisible)
                    {
                        doSecurityRequest();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // True is returned even when the refetch threw, because the catch above swallows the
            // error.
            return true;
        }
    }
}
