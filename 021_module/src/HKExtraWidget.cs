/*
 * Shows two state texts for one security, both derived from the single quote field m_nflag.
 * Setting the security or starting the feed sends a one-shot realtime request for that field and
 * then opens a push subscription for it. Both replies reach SetStateByResult on the UI thread,
 * which turns the value into two characters and writes them through the CT and VT setters. Only
 * one subscription is kept, in brief_subscriptor: each new one cancels the previous one, and
 * StopDataFeed cancels and clears it.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using module;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;

namespace module
{
    public class HkExtraWidget : Widget,ISecuritySettable
    {
        /// <summary>
        /// Holds the open push subscription, or null when there is none; StopDataFeed and
        /// do_subscription both check it before cancelling.
        /// </summary>
        public GenericSubscriptor brief_subscriptor;
        private Grid rootPanel = new Grid();

        TextBlock CASTxtLeft = new TextBlock
        {
            Text = "参与收市竞价交易",
        };

        TextBlock VCMTxtLeft = new TextBlock
        {
            Text = "参与市场波动调节机制",
        };

        TextBlock CASTxtRight = new TextBlock
        {
        };
        TextBlock VCMTxtRight = new TextBlock
        {
        };

        /// <summary>
        /// Maps the characters that SetStateByResult produces to display text. 'n' is the fallback
        /// written after a failure, and any other character makes the CT or VT setter throw
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<char, string> DicIndex = new Dictionary<char, string>
        {
            {  '0',"否"},
            {'1' , "是"},
            {'n' , "--"},
        };

        /// <summary>
        /// Backing field for security; only SetSecurityValue writes it.
        /// </summary>
        private Security _security = Security.BadSecurity;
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
                // Every assignment, even of the same security, sends a new request and replaces
                // the subscription.
                SetSecurityValue(value);
            }
        }

        public HkExtraWidget(ViewableModule parent_module) : base(parent_module)
        {
            SetWidgetLayout();
        }

        private void SetWidgetLayout()
        {
            // LastChildFill is off so the value text docks to the right edge instead of stretching
            // over the space the label leaves.
            DockPanel firstDock = new DockPanel { LastChildFill = false };
            DockPanel secondDock = new DockPanel { LastChildFill = false };

            // Two equal star rows: row 0 holds the CAS label and value, row 1 the VCM pair.
            rootPanel.AddRows(new GridLength(50, GridUnitType.Star), new GridLength(50, GridUnitType.Star));

            {
                firstDock.Children.Add(CASTxtLeft);
                firstDock.Children.Add(CASTxtRight);

                DockPanel.SetDock(CASTxtLeft, Dock.Left);
                DockPanel.SetDock(CASTxtRight, Dock.Right);
                DockPanel.SetDock(VCMTxtLeft, Dock.Left);
                DockPanel.SetDock(VCMTxtRight, Dock.Right);


                secondDock.Children.Add(VCMTxtLeft);
                secondDock.Children.Add(VCMTxtRight);

                rootPanel.Children.Add(firstDock);
                rootPanel.Children.Add(secondDock);

                CASTxtRight.SetForegroundKey("Brush.Macro");
                VCMTxtRight.SetForegroundKey("Brush.Macro");
                rootPanel.Margin = new Thickness(4, 0, 4, 2);


                Grid.SetRow(firstDock, 0);
                Grid.SetRow(secondDock, 1);
            }
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout
            {
                Content = rootPanel
            };
        }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // The request fills the texts once, and the subscription then keeps them current.
            do_request(security);
            brief_subscriptor = do_subscription();
        }

        public override void StopDataFeed()
        {
            if (brief_subscriptor != null)
            {
                brief_subscriptor.Cancel();
                brief_subscriptor = null;
            }
        }
        private Weldalio.Sdk.Quotes.GenericSubscriptor do_subscription()
        {
            var f = new List<Field>
            {
               QuoteField.m_nflag
            };

            var arg = new GenericSubscriptionArgs("HKSeats.do_sub", _security, f);
            if (brief_subscriptor != null)
            {
                brief_subscriptor.Cancel();
                brief_subscriptor = null;
            }
            // The push handler runs on the UI thread because it writes TextBlock text.
            var s = DataService.Current.Provider.SendSubscription(arg) as GenericSubscriptor;
            s.SetPushHandlerByUiThread((sender, e) =>
            {
                GenericSubscribePushData res = e as GenericSubscribePushData;
                // Only a push carrying exactly one record is used; any other push leaves the texts
                // unchanged.
                if (res.data.Count == 1)
                {
                    var dic = res.data.First();
                    FieldValue fv;
                    if (dic.TryGetValue(QuoteField.m_nflag, out fv))
                    {
                        SetStateByResult(fv.ToString());
                    }
                }
            });

            return s;
        }


        private void do_request(Security security)
        {
            // Null or bad securities are skipped, so nothing is sent while the widget still holds
            // Security.BadSecurity.
            if (Security.IsNullOrBad(security))
                return;
            var arg = new RealtimeRequestArgs(security, new Field[] { QuoteField.m_nflag });
            DataService.Current.Provider.SendRequest(arg).DoneUI
            (
               (s, e) =>
               {
                   RealtimeReplyData res = e as RealtimeReplyData;
                   var state = res.data;
                   Dictionary<Field, FieldValue> repDic = new Dictionary<Field, FieldValue>();
                   // TryGetValue replaces the preallocated repDic; a reply without this security
                   // leaves the texts unchanged.
                   if (state.TryGetValue(security, out repDic))
                   {
                       string result = repDic[QuoteField.m_nflag].ToString();
                       SetStateByResult(result);
                   }
                   // Hands the finished request to GC_Timer_Instance after the reply has been
                   // handled.
                   GC_Timer_Instance.GetInstance().AddNewRequest(s);
               }
           );
        }

        /// <summary>
        /// Write-only: the character is looked up in DicIndex and shown in the right-hand CAS text.
        /// </summary>
        public char CT
        {
            set
            {
                CASTxtRight.Text = DicIndex[value];
            }
        }
        public char VT
        {
            set
            {
                VCMTxtRight.Text = DicIndex[value];
            }
        }

        private void SetOtherState(string result)
        {
            int num = 0;
            if (int.TryParse(result, out num))
            {
                // Example: "2" is binary "10", so CT gets '0' and VT gets '1', while "3" gives '1'
                // and '1'. Text such as "01" parses to 1 and leaves a single digit, so the second
                // Last throws and the caller shows 'n' in both rows. Non-numeric text changes
                // nothing.
                List<char> binary_tohex = Convert.ToString(num, 2).ToList();

                CT = binary_tohex.Last();

                binary_tohex.RemoveAt(binary_tohex.Count - 1);

                VT = binary_tohex.Last();
            }
        }
        private void SetState(string result)
        {
            // Convert.ToChar needs a one-character string, which the "0"/"1" check in
            // SetStateByResult guarantees; VT is always '0' on this path.
            CT = Convert.ToChar(result);
            VT = '0';
        }
        private void SetStateByResult(string result)
        {
            // Exact "0" and "1" are handled as plain flags; any other value is read as a number
            // whose lowest two bits feed CT and VT.
            try
            {
                if (result.Equals("0") || result.Equals("1"))
                {
                    SetState(result);
                }
                else
                {
                    SetOtherState(result);
                }
            }
            catch (Exception)
            {
                // Any exception, such as a character missing from DicIndex or a bit list that runs
                // out, shows the 'n' text in both rows.
                CT = 'n';
                VT = 'n';
            }
        }

        /// <summary>
        /// The field is stored before the request and subscription are made, because
        /// do_subscription reads _security rather than its argument.
        /// </summary>
        private void SetSecurityValue(Security value)
        {
            _security = value;
            do_request(value);
            brief_subscriptor = do_subscription();
        }
    }
}
