/*
 * Shows a security's name in a label above an embedded brief-board widget, and exports a module
 * through MEF that creates this widget. Setting the security calls DoRequest, which cancels any
 * running request and sends a realtime request for the name field only. The reply callback turns
 * that field into text and writes it to the label. StartDataFeed and StopDataFeed reuse the same
 * request and cancel steps, so InfoRequestor holds at most one live request.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using Weldalio.Core;
using Weldalio.UI.Controls;


namespace Module.SomeInfos
{
    public class SomeInfosWidget : Widget, ISecuritySettable
    {
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get { return _security; }//속성들을 되돌려줌
            set
            {
                // Unchanged or bad values are ignored, so a bad security never replaces a valid
                // one and setting the same security twice sends no new request.
                if (_security == value || Security.IsNullOrBad(value)) return;//같으면 그대로 유지.
                _security = value;
                DoRequest();
            }
        }
        /// <summary>
        /// Starting as BadSecurity means DoRequest's guard blocks any request until a valid
        /// security is set.
        /// </summary>
        private Security _security = Security.BadSecurity;

        List<Field> ListFields = new List<Field>() { QuoteField.security_name };

        Widget info = null;
        Requestor InfoRequestor = null;

        Label StockNameLab = new Label()
        {
            Margin = new Thickness(4, 0, 0, 5),
            Content="--",
            Padding = new Thickness(0, 2, 0, 2)
        };
        DockPanel MainDoc = new DockPanel();
        public SomeInfosWidget(ViewableModule parent_module) : base(parent_module)
        {
            // The brief board comes from another module looked up by key, and its mode is set
            // before it is docked under the name label.
            info = ModuleHost.GetViewableModule(InternalKeys.SecurityBriefBoard).CreateWidget(); 
            info.CastGroup = WidgetGroups.InLayout;
            (info as i_mode_settable).mode = brief_board_mode_type.brief_board_halt;//표시할 필드 중 다른 것 보이지 않도록 하고 
            StockNameLab.SetForegroundKey("Brush.SecurityName");//폰트 색상 변경하고
            MainDoc.AddChild(StockNameLab, Dock.Top);//MainDoc 패널에 항목을 top으로 배치
            MainDoc.AddChild(info, Dock.Top);
        }


        private void MakeTitle(string NameKey)
        {
            Label TitleLab = new Label()
            {
                FontWeight = FontWeights.Bold,
            };
            TitleLab.SetContentKey(NameKey);
            TitleLab.SetForegroundKey("Brush.TextHighlight");
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout MainLay = new WidgetLayout();
            // The layout reuses the DockPanel built in the constructor instead of creating a new
            // one.
            MainLay.Content = MainDoc;
            return MainLay;
        }
        private void DoRequest() 
        {
            if (Security.IsNullOrBad(security)) return;
            // Cancelling first leaves only the newest requestor stored in InfoRequestor.
            StopDataFeed();
            RealtimeRequestArgs nargs = new RealtimeRequestArgs(new List<Security>() { security }, ListFields);

            Requestor nTemp = DataService.Current.Provider.SendRequest(nargs);
            InfoRequestor = nTemp;
            nTemp.DoneUI((Requestor re, ReplyData data) => {
                RealtimeReplyData redata = data as RealtimeReplyData;

                // The callback reads the security field when the reply arrives. An empty reply, or
                // one without that security, leaves the label unchanged.
                if (redata.data.Count == 0 || !redata.data.ContainsKey(security))
                    return;//없는 정보면 그냥 넘어감;

                var dataDict = redata.data[security];

                // The reply entries are flattened to a key-to-raw-value map before they are
                // formatted as text.
                string Name = FieldTextConverter.Convert(security, QuoteField.security_name, dataDict.ToDictionary(pair => pair.Key, pair => pair.Value.value), FieldValueFormat.text);
                StockNameLab.Content = Name;
            });
        }

        /// <summary>
        /// Market changes do not trigger a new request.
        /// </summary>
        public override void MarketChanged(string market)//실시간 변경
        {
            
        }
        public override void StartDataFeed()//피드 꺼진 후 다시 키는 기능
        {
            DoRequest();
        }
        public override void StopDataFeed()
        {
            // The null-conditional call makes stopping harmless when no request exists or when it
            // is called twice.
            InfoRequestor?.Cancel();
            InfoRequestor = null;
        }

    }

    [Export(typeof(ViewableModule))]
    public class SomeInfosModule : ViewableModule
    {
        public SomeInfosModule()
        { }
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.SomeInfos;
            }
        }

        public override Widget CreateWidget()
        {
            SomeInfosWidget nSomeInfosWidget = new SomeInfosWidget(this);
            return nSomeInfosWidget;
        }
    }
}
