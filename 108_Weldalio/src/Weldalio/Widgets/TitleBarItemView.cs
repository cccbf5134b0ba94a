/*
 * Shows one quote row for Security: name, latest price, a rise/fall arrow, the rise amount and the
 * rise percentage. StartDataFeed requests a snapshot of fields and fills every label. It then
 * subscribes to pushes of fields 1 to 3 only. Pushes for other securities are ignored; matching
 * ones are applied on the UI thread without touching the name. Security must be set before
 * StartDataFeed, and StopDataFeed ends the subscription.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets {
  internal partial class TitleBarItemView : Widget, ISecuritySettable {
    /// <summary>
    /// Builds a view with no parent module.
    /// </summary>
    public static TitleBarItemView CreateTitleBarView() {
      return new TitleBarItemView(null);
    }
    /// <summary>
    /// The name, the latest price, the rise arrow, the rise amount and the rise percentage in one
    /// row; fields asks them in that order (the name first, then the three that are pushed).
    /// </summary>
    public TitleBarItemView(ViewableModule parent_module) : base(parent_module) {
      namelab = new Label();
      pricelab = new Label();
      // The arrow stays hidden until a nonzero rise percentage arrives.
      arrowlab = new Label { Visibility = Visibility.Collapsed };
      riseamoutlab = new Label();
      riseperclab = new Label();
      IconRise = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.TradeDetail.RiseMark");
      IconFall = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.TradeDetail.DownMark");
      var row = new StackPanel { Orientation = Orientation.Horizontal };
      foreach (var label in new[] { namelab, pricelab, arrowlab, riseamoutlab, riseperclab }) {
        label.VerticalContentAlignment = VerticalAlignment.Center;
        row.Children.Add(label);
      }
      Child = row;
      // The order matters: the subscription takes the three entries after the first, so the name
      // is only read from the snapshot.
      _req_field = new List<QuoteField> { QuoteFields.security_name, QuoteFields.latest, QuoteFields.rise_amount, QuoteFields.rise_percentage };
    }
    public Security Security { get; set; }
    /// <summary>
    /// The setter copies the sequence into a list. Because DoSubPushJob takes GetRange(1, 3), it
    /// needs at least four fields or that call throws.
    /// </summary>
    public IEnumerable<QuoteField> fields {
      get {
        return _req_field;
      }
      set {
        _req_field = value.ToList();
      }
    }
    public override bool isLogicSealMember {
      get; set;
    }
    /// <summary>
    /// NaN, infinities and the double extremes show as "--". Otherwise the value gets the
    /// security's decimal count, e.g. 2 decimals gives "F2", so 12.3456 becomes "12.35".
    /// </summary>
    private string FieldConvertToString(Security security, double value) {
      if (double.IsNaN(value) || value == double.MaxValue || value == double.MinValue || double.IsInfinity(value)) {
        return "--";
      }
      uint decimalcout = collection_profile.GetCodeDecimal(security);
      return value.ToString(string.Format("F{0}", decimalcout));
    }

    /// <summary>
    /// Each label changes only when its key is in the dictionary, so a partial update leaves the
    /// others as they were. Pushed updates skip the name.
    /// </summary>
    private void DoneUI(Dictionary<Field, object> dic, bool ispushed = false) {
      if (!ispushed) {
        if (dic.ContainsKey(QuoteFields.security_name)) {
          string text = Weldalio.Sdk.ModuleModel.FieldTextConverter.Convert(Security, QuoteFields.security_name, dic, FieldValueFormat.original);
          namelab.Content = text;
          namelab.SetForegroundKey(FieldColorKeyCoverter.Convert(Security, QuoteFields.security_name, dic, FieldValueColor.Normal));
        }
      }
      if (dic.ContainsKey(QuoteFields.latest)) {
        pricelab.Content = FieldConvertToString(Security, dic[QuoteFields.latest].ValueAsDouble());
        pricelab.SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.Convert(Security, QuoteFields.latest, dic, Sdk.ModuleModel.FieldValueColor.amount));
      }
      if (dic.ContainsKey(QuoteFields.rise_amount)) {
        riseamoutlab.Content = FieldConvertToString(Security, dic[QuoteFields.rise_amount].ValueAsDouble());
        riseamoutlab.SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_amount, dic, Sdk.ModuleModel.FieldValueColor.rise_percentage));
      }
      if (dic.ContainsKey(QuoteFields.rise_percentage)) {
        string temp = FieldConvertToString(Security, dic[QuoteFields.rise_percentage].ValueAsDouble());
        // The "--" placeholder gets no percent sign.
        riseperclab.Content = temp == "--" ? temp : temp + "%";
        riseperclab.SetForegroundKey(Weldalio.Sdk.ModuleModel.FieldColorKeyCoverter.Convert(Security, QuoteFields.rise_percentage, dic, Sdk.ModuleModel.FieldValueColor.rise_percentage));
        // The arrow is driven by the raw percentage value, not the formatted text.
        object temp_1;
        dic.TryGetValue(QuoteFields.rise_percentage, out temp_1);
        SetArrow((double)temp_1);
      }
    }
    /// <summary>
    /// NaN or zero hides the arrow; a positive value shows the rise icon and a negative one the
    /// fall icon.
    /// </summary>
    private void SetArrow(double value) {
      if (double.IsNaN(value) || value == 0) {
        arrowlab.Visibility = Visibility.Collapsed;
        return;
      } else {
        arrowlab.Visibility = Visibility.Visible;
        arrowlab.Content = value > 0 ? IconRise : IconFall;
        return;
      }
    }
    /// <summary>
    /// The subscription starts only if the snapshot reply contains Security, so no data means no
    /// pushes.
    /// </summary>
    public override async void StartDataFeed() {
      var d = new Weldalio.Core.RealtimeReplyData(await Sdk.NewProtocol.DataCenter.RequestRealtimeV2(Security, fields), fields.ToList());
      if (d.data.TryGetValue(Security, out var data)) {
        DoneUI(data);
        DoSubPushJob();
      }
    }
    private void DoSubPushJob() {
      // With the default fields this subscribes to latest, rise amount and rise percentage
      // (indices 1, 2 and 3).
      push_job = Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(Security, fields.ToList().GetRange(1, 3));
      push_job.Pushed += Push_job_Pushed;
    }
    private void Push_job_Pushed(DataPushJob pushJob, DataResponse data_response) {
      // Responses that carry no change for this security are dropped before any parsing.
      if (!(data_response as DataResponseV2).AsPushChanged().ContainsKey(Security)) {
        return;
      }

      var sec_update_quotes = new GenericSubscribePushData(data_response as DataResponseV2, fields.ToList());
      var data = sec_update_quotes.find_data_by_security(Security);//data = null,present no quote want push current security;;
      if (data == null) {
        return;
      }
      // The labels belong to the dispatcher thread, so the update is run there; Invoke waits until
      // it has finished.
      Dispatcher.Invoke(() => {
        DoneUI(data, true);
      });

    }
    /// <summary>
    /// Does nothing if no subscription was made; the Pushed handler stays attached.
    /// </summary>
    public override void StopDataFeed() {
      push_job?.Stop();
    }

    public override void MarketChanged(string market) {}

    private readonly Label namelab;
    private readonly Label pricelab;
    private readonly Label arrowlab;
    private readonly Label riseamoutlab;
    private readonly Label riseperclab;

    private readonly Weldalio.UI.Controls.WeldalioIcon IconFall;
    private readonly Weldalio.UI.Controls.WeldalioIcon IconRise;

    /// <summary>
    /// The requested fields in the order used by the snapshot and by GetRange(1, 3).
    /// </summary>
    private List<QuoteField> _req_field;
    private DataPushJob push_job;


  }
}
