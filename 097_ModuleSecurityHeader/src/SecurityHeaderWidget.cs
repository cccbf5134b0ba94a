/*
 * Shows a one-security quote header: code, name, latest price with an up or down arrow, rise
 * amount and rise percentage, plus a button that adds the security to or removes it from the
 * self-selected stock list. StartDataFeed, or assigning a new security while the widget is
 * visible, runs DoRequest and then DoSubscription. DoRequest cancels the running feeds and sends
 * two one-shot requests, one for the static field list and one for a margin-trading flag.
 * DoSubscription subscribes to pushed prices unless IsDataFromSuperTradeCache is set. Static
 * replies go through OnHeaderReplied, which fills the code and name labels and then calls
 * UpdateInfo; pushes and the CurTime setter call UpdateInfo directly. StaticListFields and
 * ActiveLisstFields are shared mutable lists, so SetFields changes only requests sent after it.
 */
using Weldalio.UI.Controls;
namespace Module.SecurityHeader
{
    using Weldalio;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Cache;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.Misc;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.Sdk.Quotes;
    using Weldalio.CompositeControl;
    using Weldalio.DataModel.Business;
    using Weldalio.Core.Extension;
    using Theme = Weldalio.UI.Theme;
    using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
    using ReplyData = Weldalio.Sdk.ReplyData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Besides showing the header, the widget raises events for the resolved name and the rise
    /// percentage, reacts to self-stock list changes, and listens for theme changes through
    /// IWeakEventListener.
    /// </summary>
    public class SecurityHeaderWidget : Widget, ISecuritySettable, i_get_navi_height, ISetFields, ITradeInterface, IWeakEventListener, ISecurityName, IGetSecurityNameStock, IConstituentStock, IUpdateNote, ISetDiyImage
    {
        /// <summary>
        /// True when the button currently offers "add", false when it offers "delete". The click
        /// handler reads it to decide between adding and removing.
        /// </summary>
        private bool is_add_selfcode = false;
        //新增一个变量
        private bool _IsDataFromSuperTradeCache;
        //当前时间点
        private DateTime _CurTime;

        /// <summary>
        /// Backing field of SecurityName, written by OnHeaderReplied.
        /// </summary>
        public string _securityName;
        /// <summary>
        /// The getter returns the price label's raw content. The setter passes the value through
        /// DecoratorLatestLabContent; because of the `as` cast, a non-string value becomes null.
        /// </summary>
        public object LatestPriceLaeContent
        {
            get
            {
                return LatestPrice.Content;
            }
            set
            {
                LatestPrice.Content = DecoratorLatestLabContent(value as string);
            }
        }

        /// <summary>
        /// Returns its argument unchanged, so the setter above stores the text exactly as
        /// GetLatestContent formatted it.
        /// </summary>
        private string DecoratorLatestLabContent(string va)
        {
            return va;
        }
        /// <summary>
        /// Root content returned by CreateDefaultLayout. It stacks the name row on top of the price
        /// row.
        /// </summary>
        private DockPanel MainDoc = new DockPanel();
        /// <summary>
        /// Price row holding the latest price, rise amount, rise percentage and the custom button.
        /// Its ActualHeight is what GetHeight reports.
        /// </summary>
        private DockPanel BottomDoc = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(0, 0, 0, 0),
        };
        private Grid MainGrid = new Grid();
        /// <summary>
        /// Small marker that becomes visible only for Shanghai or Shenzhen A shares whose
        /// margin-trading reply matches, see DoRequest.
        /// </summary>
        private Label RLab = new Label
        {
            Content = "R",
            FontSize = 6,
            VerticalContentAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, -1, 0, 0),
            Padding = new Thickness(0, 3, 0, 0),
            MinWidth = 6,
            Visibility = Visibility.Collapsed
        };
        /// <summary>
        /// The left margin of 3 drops to 0 when RLab is shown, so the code keeps its place next to
        /// the marker.
        /// </summary>
        private Label CodeLab = new Label()
        {
            FontWeight = FontWeights.Bold,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(3, 0, 10, 0),
            Padding = new Thickness(0, 3, 2, 2),
            MinWidth = 63,
            FontSize = 16,

        };
        private SecurityNameLabel NameLab = new SecurityNameLabel()
        {
            Padding = new Thickness(0),
            IsSecurityHeader = true
        };
        /// <summary>
        /// Its content is a DockPanel holding LatestPrice and MarkImage, set in the constructor,
        /// not plain text.
        /// </summary>
        private Label LatestLab = new Label()
        {
            FontWeight = FontWeights.Bold,
            VerticalContentAlignment = VerticalAlignment.Bottom,
            Padding = new Thickness(0, 0, 2, 0),
            Margin = new Thickness(2, 0, 5, 0),
            MinWidth = 64,
            FontSize = 18
        };
        private Label LatestPrice = new Label()
        {
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 2, 0)
        };
        private Label RiseAmountLab = new Label()
        {
            Margin = new Thickness(1, 0, 5, 0),
            VerticalContentAlignment = VerticalAlignment.Bottom
        };
        private Label RisePercentageLab = new Label()
        {
            VerticalContentAlignment = VerticalAlignment.Bottom
        };
        /// <summary>
        /// Both texts serve as the button's Content and also as its Name.
        /// </summary>
        private readonly string StrAddSelf = "加自选";
        private readonly string StrDeleSelf = "删自选";
        /// <summary>
        /// Fields for the one-shot request. SetFields and DoRequest append to it, and
        /// IsDataFromSuperTradeCache removes latest from it.
        /// </summary>
        private List<Field> StaticListFields = new List<Field>(){QuoteField.security_name, QuoteField.full_code };
        /// <summary>
        /// A single field built from UI text. DoRequest asks for it separately and tests the reply
        /// text for containing that same text.
        /// </summary>
        private List<Field> StaticAiWenCaiFields = new List<Field>() { IwencaiField.from_ui_text("融资融券") };
        /// <summary>
        /// Fields for the live subscription. DoSubscription and SetFields append to it.
        /// </summary>
        private List<Field> ActiveLisstFields = new List<Field>(){QuoteField.latest};
        /// <summary>
        /// Only measured: its width when rendered at FontSize.Biggest becomes the name label's
        /// MaxWidth, which caps long names at about seven wide characters.
        /// </summary>
        private string TestText = "国国国国国国国";
        /// <summary>
        /// Arrow image beside the price. Its Source is set only through ArrowKey.
        /// </summary>
        private Image MarkImage = new Image() {
            Width = 15,
            Source = null
        };
        private string _ArrowKey = string.Empty;
        /// <summary>
        /// The setter resolves a drawing by key; an empty key is how callers clear the arrow.
        /// Assigning the current value again re-resolves the image, which ReceiveWeakEvent relies
        /// on after a theme change.
        /// </summary>
        public string ArrowKey
        {
            get
            {
                return _ArrowKey;
            }
            set
            {
                MarkImage.Source = SourceHelper.Current.GetDrawingImage(value);
                _ArrowKey = value;
            }
        }

        /// <summary>
        /// Its Content and Name are kept in step with the self-stock list by the security setter
        /// and OnSelfStockChangedUi.
        /// </summary>
        private FloatButton BtnSelfCode = new FloatButton("")
        {
            Focusable = false,
            Margin = new Thickness(0, 1, 2, 0)
        };
        private WeldalioIcon diyimage = new WeldalioIcon("DrawingGroup.DiyWin");
        /// <summary>
        /// Margin-trading flag from the second request in DoRequest.
        /// </summary>
        private bool isR;
        /// <summary>
        /// Field dictionary from the last static reply. UpdateNote reads it to color the name.
        /// </summary>
        private Dictionary<Field, FieldValue> dic;
        /// <summary>
        /// Stays collapsed until DiyButtonIsVisible supplies its icon and action.
        /// </summary>
        private Label btn_Diy = new Label()
        {
            BorderThickness = new Thickness(0),
            ToolTip = "自定义盘口",
            Name = "自定义盘口",
            Margin = new Thickness(1, 0, 3, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Visibility = Visibility.Collapsed

        };
        /// <summary>
        /// Name cell: the security name, with a check-number cell and an optional sticky note in
        /// extra.
        /// </summary>
        private CellData CellData;
        /// <summary>
        /// One-shot request handle, cancelled in StopDataFeed and replaced in DoRequest.
        /// </summary>
        private Requestor HeaderRequestor;
        /// <summary>
        /// Push subscription handle. StopDataFeed cancels it and sets it to null.
        /// </summary>
        private Weldalio.Sdk.Quotes.GenericSubscriptor Headersubscriptor;
        /// <summary>
        /// Builds the visual tree once: a top row with the marker, code, name and self-stock
        /// button, and below it the price row. It also wires the self-stock list and theme
        /// listeners.
        /// </summary>
        public SecurityHeaderWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            diyimage.Width = 15;
            // Unsubscribing before subscribing keeps exactly one handler. The constructor adds
            // one, a Load removes one and adds one, an Unload removes it, and a later Load removes
            // nothing and adds one, so the count stays at one.
            this.Loaded += delegate (object sender, RoutedEventArgs e)
            {
                DataService.Current.Provider.selfstock.changed_ui -= OnSelfStockChangedUi;
                DataService.Current.Provider.selfstock.changed_ui += OnSelfStockChangedUi;
                NameLab.SetSecurityNameValueProperty(Control.FontWeightProperty, FontWeights.Bold);
                NameLab.SetSecurityNameValueProperty(Control.MarginProperty, new Thickness(0));
                NameLab.SetSecurityNameResourceProperty(Control.PaddingProperty, new Thickness(0, 2, 0, 0));
                NameLab.SetTxtNoteResourceProperty(Control.FontSizeProperty, "FontSize.Smaller");
                NameLab.SetTxtNoteValueProperty(Control.MarginProperty, new Thickness(4, 0, 0, 0));
                NameLab.SetTxtNoteValueProperty(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                NameLab.SetTxtNoteValueProperty(Control.VerticalAlignmentProperty, VerticalAlignment.Center);
                NameLab.SetCheckNumBorderValueProperty(Control.MarginProperty, new Thickness(5, 0, 0, 0));
                NameLab.SetCheckNumBorderValueProperty(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                // Measures TestText at the biggest theme font so the name can be capped to that
                // width two lines below.
                FormattedText p = OS.make_formatted_text(TestText, Brushes.White, Theme.GetFontSize("FontSize.Biggest"));
                NameLab.SetSecurityNameValueProperty(Control.MaxWidthProperty, p.Width);
                NameLab.SetSecurityNameValueProperty(Control.FontSizeProperty, 16D);
            };
            RLab.SetFontSizeKey("FontSize.Smallest");
            CodeLab.SetValue(Control.FontSizeProperty, 16D);
            // LastChildFill is false, so the self-stock button, the last child, stays docked right
            // instead of stretching across the row.
            DockPanel inbottom = new DockPanel() { LastChildFill = false };
            DockPanel.SetDock(RLab, Dock.Left);
            DockPanel.SetDock(CodeLab, Dock.Left);
            DockPanel.SetDock(NameLab, Dock.Left);
            DockPanel.SetDock(BtnSelfCode, Dock.Right);
            inbottom.Children.Add(RLab);
            inbottom.Children.Add(CodeLab);
            inbottom.Children.Add(NameLab);
            inbottom.Children.Add(BtnSelfCode);
            DockPanel.SetDock(LatestLab, Dock.Left);
            DockPanel.SetDock(RiseAmountLab, Dock.Left);
            DockPanel.SetDock(RisePercentageLab, Dock.Left);
            DockPanel.SetDock(btn_Diy, Dock.Right);
            BottomDoc.Children.Add(LatestLab);
            BottomDoc.Children.Add(RiseAmountLab);
            BottomDoc.Children.Add(RisePercentageLab);
            BottomDoc.Children.Add(btn_Diy);
            DockPanel.SetDock(inbottom, Dock.Top);
            DockPanel.SetDock(BottomDoc, Dock.Top);
            MainDoc.Children.Add(inbottom);
            MainDoc.Children.Add(BottomDoc);
            // Puts the arrow to the right of the price inside LatestLab.
            DockPanel PriceKey = new DockPanel();
            DockPanel.SetDock(MarkImage, Dock.Right);
            PriceKey.Children.Add(MarkImage);
            DockPanel.SetDock(LatestPrice, Dock.Left);
            PriceKey.Children.Add(LatestPrice);
            LatestLab.Content = PriceKey;
            // Adds or removes according to is_add_selfcode. When the personal setting at that path
            // is "true" the security goes to the front of the list, otherwise to the end. The
            // label change itself arrives later through changed_ui.
            BtnSelfCode.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (is_add_selfcode)
                {
                    if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                    {
                        DataService.Current.selfstock.insert_at(0, this.security);
                    }
                    else
                    {
                        DataService.Current.selfstock.add(this.security);
                    }
                }
                else
                {
                    DataService.Current.selfstock.remove(this.security);
                }
            };
            DataService.Current.Provider.selfstock.changed_ui += OnSelfStockChangedUi;
            this.Unloaded += delegate (object sender, RoutedEventArgs e)
            {
                DataService.Current.Provider.selfstock.changed_ui -= OnSelfStockChangedUi;
            };
            // Theme changes come back through ReceiveWeakEvent.
            ThemeColorEventMananger.AddListener(Theme.current, this);
        }
        /// <summary>
        /// Runs on any self-stock list change, not only changes to this security, so it re-checks
        /// membership each time and shows the matching tip each time. A member security gets the
        /// highlight name brush and the delete text. Nothing happens while no valid security is
        /// set.
        /// </summary>
        private void OnSelfStockChangedUi(SelfStock sender, SelfStockSecuritiesDataPack e)
        {
            if (!_security.IsBad)
            {
                if (DataService.Current.selfstock.contains(this.security))
                {
                    is_add_selfcode = false;
                    BtnSelfCode.Content = StrDeleSelf;
                    BtnSelfCode.Name = StrDeleSelf;
                    NameLab.SetForegroundKey("Brush.TextHighlight");
                    new TippBox("Common.TipBox.AddedFavorite", BtnSelfCode).Show();
                }
                else
                {
                    is_add_selfcode = true;
                    BtnSelfCode.Content = StrAddSelf;
                    BtnSelfCode.Name = StrAddSelf;
                    NameLab.SetForegroundKey("Brush.SecurityName");
                    new TippBox("Common.TipBox.DeletedFavorite", BtnSelfCode).Show();
                }
            }
        }
        /// <summary>
        /// Calls Clear on SourceHelper and then re-assigns ArrowKey so that the arrow drawing is
        /// resolved again for the new theme. Returning true marks the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            SourceHelper.Current.Clear();
            ArrowKey = ArrowKey;
            return true;
        }

        /// <summary>
        /// Starts as BadSecurity, which StartDataFeed, the setter and OnSelfStockChangedUi use as
        /// the "nothing set" state.
        /// </summary>
        private Security _security = Security.BadSecurity;
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// The setter ignores bad securities and the one already set, so re-assigning the same
        /// security sends no new request. It updates the button at once but requests data only
        /// while visible; otherwise StartDataFeed does it later.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                if (value.IsBad || value.Equals(_security))
                {
                    return;
                }
                _security = value;

                if (DataService.Current.selfstock.contains(value))
                {
                    BtnSelfCode.Content = StrDeleSelf;
                    BtnSelfCode.Name = StrDeleSelf;
                    is_add_selfcode = false;
                }
                else
                {
                    is_add_selfcode = true;
                    BtnSelfCode.Content = StrAddSelf;
                    BtnSelfCode.Name = StrAddSelf;
                }

                if (!IsVisible)
                {
                    return;
                }
                this.DoRequest();
                this.DoSubscription();
            }
        }
        /// <summary>
        /// getter:返回是否是从缓存服务器取数据
        /// setter：设置是否是从缓存取数据
        /// </summary>
        public bool IsDataFromSuperTradeCache
        {
            get { return _IsDataFromSuperTradeCache; }
            // Setting true removes latest from the static request and makes DoSubscription return
            // early; setting false only stores the flag.
            set
            {
                _IsDataFromSuperTradeCache = value;
                if (value == true)
                {
                    StaticListFields.Remove(QuoteField.latest);
                }

            }
        }
        /// <summary>
        /// getter: 返回时间轴当前时间
        /// setter: 设置时间轴当前时间，根据当前时间访问缓存服务器取数据
        /// </summary>
        public DateTime CurTime
        {
            get { return _CurTime; }
            // Reads the cached values of CurtimeFields for the current security at the given time
            // and renders them through UpdateInfo. The code and name labels are not touched.
            set
            {
                _CurTime = value;

                Dictionary<Field, FieldValue> targetDic = SuperTradeCache.instance.GetData(security, value, CurtimeFields);

                UpdateInfo(targetDic);
            }
        }

        /// <summary>
        /// Gets or sets the name of the security.
        /// </summary>
        /// <value>The name of the security.</value>
        public string SecurityName
        {
            get { return _securityName; }
            set
            {
                _securityName = value;
            }
        }

        /// <summary>
        /// prev_close is included so that GetLatestContent can choose the arrow for cached data as
        /// well.
        /// </summary>
        public List<QuoteField> CurtimeFields = new List<QuoteField>() {
            QuoteField.prev_close,
            QuoteField.latest,
            QuoteField.rise_percentage
        };
        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout { Content = MainDoc };
        }
        /// <summary>
        /// Does nothing until a valid security has been set.
        /// </summary>
        public override void StartDataFeed()
        {
            if (security.IsBad)
            {
                return;
            }
            this.DoRequest();
            this.DoSubscription();
        }
        public event GetSecurityNameHandle GetSecurityName;
        public event UpdateSecurityLabelHandle UpdateSecurityLabel;
        public event UpdateAverageHandle UpdateAvgHandle;
        public bool IsHasCheckTable { get; set; }
        /// <summary>
        /// Forwards the percentage to any UpdateAvgHandle subscribers.
        /// </summary>
        public void UpdateAverage(double percentage)
        {
            UpdateAvgHandle?.Invoke(percentage);
        }
        /// <summary>
        /// Cancels all three feeds. Only the subscriptor is set to null here; DoRequest nulls the
        /// requestors before replacing them.
        /// </summary>
        public override void StopDataFeed()
        {
            if (HeaderRequestor != null)
            {
                HeaderRequestor.Cancel();
            }

            if (Headersubscriptor != null)
            {
                Headersubscriptor.Cancel();
                Headersubscriptor = null;
            }
            if (HeaderAiWenCaiRequestor != null) {
                HeaderAiWenCaiRequestor.Cancel();
            }
        }

        public override void MarketChanged(string market)
        {
        }
        /// <summary>
        /// Reports only the price row's height, not the whole header.
        /// </summary>
        public double GetHeight()
        {
            return BottomDoc.ActualHeight;
        }
        Requestor HeaderAiWenCaiRequestor;
        /// <summary>
        /// Called by StartDataFeed and the security setter, always just before DoSubscription.
        /// </summary>
        private void DoRequest()
        {
            // Cancels the old requests and the subscription first, so no reply or push for a
            // previous security is applied after the switch.
            this.StopDataFeed();

            // Shanghai and Shenzhen A and B shares also request stop_brand.
            if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB))
            {
                this.StaticListFields.Add(QuoteField.stop_brand);
            }

            if (HeaderRequestor != null)
            {
                HeaderRequestor.Cancel();
                HeaderRequestor = null;
            }

            RealtimeRequestArgs args = new RealtimeRequestArgs(
                new Security[] { security },
                StaticListFields);

            HeaderRequestor = DataService.Current.Provider.SendRequest(args);

            // OnHeaderReplied fills the name and code and renders the prices from this reply.
            HeaderRequestor.DoneUI(new RequestRepliedEventHandler(OnHeaderReplied));

            RealtimeRequestArgs aiWenCaiArgs = new RealtimeRequestArgs(
                new Security[] { security },
                StaticAiWenCaiFields);

            if (HeaderAiWenCaiRequestor != null)
            {
                HeaderAiWenCaiRequestor.Cancel();
                HeaderAiWenCaiRequestor = null;
            }

            HeaderAiWenCaiRequestor = DataService.Current.Provider.SendRequest(aiWenCaiArgs);

            // An empty reply is ignored. Otherwise the marker shows for Shanghai or Shenzhen A
            // shares whose field text contains the requested text. With the marker shown, the
            // code's left margin is 0 and the price's is 9; without it they are 3 and 2. Either
            // way the price's right margin becomes 10.
            HeaderAiWenCaiRequestor.DoneUI(delegate (Requestor Requestor, ReplyData data)
            {
                RealtimeReplyData reply = data as RealtimeReplyData;

                if (reply.data.Count == 0)
                {
                    return;
                }
                Dictionary<Field, FieldValue> target = reply.data[security];
                isR = target[IwencaiField.from_ui_text("融资融券")].ToString().Contains("融资融券");
                RLab.Visibility = _security.Market.IsOneOfShanghaiShenzhenStockA() && isR ? Visibility.Visible : Visibility.Collapsed;
                RLab.SetForegroundKey("Brush.SecurityName");
                CodeLab.Margin = _security.Market.IsOneOfShanghaiShenzhenStockA() && isR ? new Thickness(0, 0, 10, 0) : new Thickness(3, 0, 10, 0);
                LatestLab.Margin = _security.Market.IsOneOfShanghaiShenzhenStockA() && isR ? new Thickness(9, 0, 10, 0) : new Thickness(2, 0, 10, 0);
            });
            // A failed flag request is reported to the user in a message box.
            HeaderAiWenCaiRequestor.FailUI(delegate (Requestor _, FailData data)
            {
                MessageBox.Show(data.message);
            });
        }
        /// <summary>
        /// -1 from get_number_check means no check number, which maps to a transparent brush; any
        /// other number selects a color from Helpers.
        /// </summary>
        public static string GetSecurityCheckColorKey(Security security)
        {
            int vl = SelfStockManager.instance.get_number_check(security.ToString());

            return vl == -1 ? "Brush.Transparent" : Helpers.check_number_color_list(vl);
        }

        /// <summary>
        /// Shared renderer for static replies, pushes and cache lookups. Futures and spot
        /// securities use the futures_ rise fields, with the percentage formatted as specified. All
        /// other securities use rise_amount and rise_percentage with conditional formatting. Both
        /// branches overwrite the "--" defaults.
        /// </summary>
        private void UpdateInfo(Dictionary<Field, FieldValue> dic)
        {
            GetLatestContent(QuoteField.latest, dic);
            string tri = "--";
            string tryr = "--";
            if (!security.Market.IsFutureOrSpot())
            {
                tri = FieldTextConverter.Convert(security, QuoteField.rise_amount, dic.ConvertToObjectDic(), FieldValueFormat.Price_Always_Flush_With_Sign);
                tryr = FieldTextConverter.Convert(security, QuoteField.rise_percentage, dic.ConvertToObjectDic(), FieldValueFormat.Format_As_Condition);
                RiseAmountLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.rise_amount, dic.ConvertToObjectDic(), FieldValueColor.storage_deifferent_color));
                RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.rise_percentage, dic.ConvertToObjectDic(), FieldValueColor.storage_deifferent_color));
            }
            else
            {
                tri = FieldTextConverter.Convert(security, QuoteField.futures_rise_amount, dic.ConvertToObjectDic(), FieldValueFormat.Price_Always_Flush_With_Sign);
                tryr = FieldTextConverter.Convert(security, QuoteField.futures_rise_percentage, dic.ConvertToObjectDic(), FieldValueFormat.Value_As_Specified);
                RiseAmountLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.futures_rise_amount, dic.ConvertToObjectDic(), FieldValueColor.storage_deifferent_color));
                RisePercentageLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.futures_rise_percentage, dic.ConvertToObjectDic(), FieldValueColor.storage_deifferent_color));
            }
            // The label color follows the last tick change of the latest price.
            LatestLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.latest, dic.ConvertToObjectDic(), FieldValueColor.apply_last_tick_change_label_color));
                RiseAmountLab.Content = tri;
            // When the percentage text contains the suspension marker, the plain text brush
            // replaces the up or down color set above.
            if (tryr.Contains("停牌")) {
                RisePercentageLab.SetForegroundKey("Brush.Text");
            }
                RisePercentageLab.Content = tryr;
        }

        /// <summary>
        /// 盘口的最新价
        /// </summary>
        public void GetLatestContent(Field id, Dictionary<Field, FieldValue> FieldData)
        {
            FieldValue val;
            string latenContent = "--";
            if (FieldData.TryGetValue(id, out val))
            {
                if (val.IsBad || val.ToString() == "--" || val.ToString() == "")
                {
                    LatestPrice.SetForegroundKey("Brush.Text");
                    LatestPrice.Content = FieldTextConverter.Convert(security, QuoteField.latest, FieldData.ConvertToObjectDic(), FieldValueFormat.Date_Yymmdd_With_Hhmm);
                    ArrowKey = string.Empty;
                    return;
                }
                double num = val.ValueAs<double>();
                // Two decimals when no valid security is set; otherwise the security's own decimal
                // count.
                uint decimalplace = this.security.IsBad ? 2U : security.GetCodeDecimal();
                latenContent = num.ToString("F" + decimalplace);
                FieldValue fieldValue;
                if (FieldData.TryGetValue(QuoteField.prev_close, out fieldValue))
                {
                    double prevclose = FieldData[QuoteField.prev_close].ValueAs<double>();
                    // For futures and spot, pre_settlement replaces prev_close as the reference
                    // whenever it is present and not NaN.
                    if (security.Market.IsFutureOrSpot())
                    {
                        double temp = FieldData.TryGetValue(QuoteField.pre_settlement, out fieldValue) ? fieldValue.ValueAs<double>() : double.NaN;
                        if (!double.IsNaN(temp))
                        {
                            prevclose = temp;
                        }
                    }
                    GetMarkKey(num, prevclose);
                }
            }
            LatestPriceLaeContent = latenContent;
            LatestPrice.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.latest, FieldData.ConvertToObjectDic(), FieldValueColor.apply_last_tick_change_label_color));
        }

        /// <summary>
        /// Compares the price with the reference: 9.8 against 10.0 gives the down arrow, 10.2 the
        /// up arrow, and an equal price clears the arrow.
        /// </summary>
        private void GetMarkKey(double now, double pre)
        {
            if (now < pre)
            {
                ArrowKey = "DrawingGroup.TradeDownArrowGreen";
            }
            else if (now > pre)
            {
                ArrowKey = "DrawingGroup.TradeUpArrowRise";
            }
            else
            {
                ArrowKey = string.Empty;
            }
        }
        /// <summary>
        /// Skipped entirely when data comes from SuperTradeCache. Otherwise it subscribes to
        /// ActiveLisstFields, adding stop_brand for Shanghai and Shenzhen A and B shares.
        /// </summary>
        private void DoSubscription()
        {
            if (_IsDataFromSuperTradeCache == true)//如果设置了缓存执行的方法
            {
                return;
            }
            if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB))
            {
                this.ActiveLisstFields.Add(QuoteField.stop_brand);
            }
            GenericSubscriptionArgs args = new GenericSubscriptionArgs("security_brief_module.do_sub", security, ActiveLisstFields);
            Headersubscriptor = DataService.Current.Provider.SendSubscription(args) as GenericSubscriptor;

            // Only a push carrying exactly one dictionary is rendered; pushes of any other size
            // are ignored.
            Headersubscriptor.SetPushHandlerByUiThread(delegate (Subscriptor _, PushData data)
            {
                GenericSubscribePushData reply = data as GenericSubscribePushData;

                if (reply.data.Count == 1)
                {
                    var targetDic = reply.data.First();

                    UpdateInfo(targetDic);
                }
            });
        }
        /// <summary>
        /// GoldSpot and IndexFuture layouts get the futures_ rise fields, every other layout gets
        /// the plain rise fields, in both the static and the live lists.
        /// </summary>
        public void SetFields(string Key)
        {
            if (Key == QuotationLayoutKeys.GoldSpot || Key == QuotationLayoutKeys.IndexFuture)
            {
                StaticListFields.Add(QuoteField.futures_rise_amount);
                StaticListFields.Add(QuoteField.futures_rise_percentage);
                ActiveLisstFields.Add(QuoteField.futures_rise_amount);
                ActiveLisstFields.Add(QuoteField.futures_rise_percentage);
            }
            else
            {
                StaticListFields.Add(QuoteField.rise_amount);
                StaticListFields.Add(QuoteField.rise_percentage);
                ActiveLisstFields.Add(QuoteField.rise_amount);
                ActiveLisstFields.Add(QuoteField.rise_percentage);
            }
        }
        /// <summary>
        /// Rebuilds the name cell from the current name text with a fresh check number and sticky
        /// note, then recolors the name from dic. Any exception is swallowed; for instance, before
        /// the first reply CellData is null and the method changes nothing.
        /// </summary>
        public void UpdateNote()
        {
            try
            {
                CellData cellData = new CellData(CellData.value, "Brush.Transparent");
                int vl = SelfStockManager.instance.get_number_check(security.ToString());

                // The check number is shown one-based: 0 is displayed as "1", and -1 becomes an
                // empty string with a transparent color.
                var CheckNumberCellData = new CellData(vl >= 0 ? (vl + 1).ToString() : string.Empty, GetSecurityCheckColorKey(security));
                cellData.extra = CheckNumberCellData;
                bool hasNote = WeldalioContextHelper.StickyNoteManager?.StickyNoteExist(security) == true;

                if (hasNote)
                {
                    // Since a missing check number gives empty text, the sticky note is attached
                    // only to securities that have no check number.
                    if (cellData.extra?.value == "-1" || string.IsNullOrEmpty(cellData.extra?.value))
                    {
                        cellData.extra.Lbl_StickyNote = WeldalioContextHelper.StickyNoteManager.GetStickyNote(security);
                    }
                }
                NameLab.CellDataText = cellData;
                NameLab.SetSecurityNameResourceProperty(Control.ForegroundProperty, FieldColorKeyCoverter.Convert(security, QuoteField.security_name, dic.ConvertToObjectDic(), FieldValueColor.color_of_instument_category));
                NameLab.SetTxtNoteValueProperty(Control.MarginProperty, new Thickness(4, 0, -2, 0));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Shows the custom button with its icon and runs the given action on a preview left mouse
        /// press.
        /// </summary>
        public void DiyButtonIsVisible(Action action)
        {
            btn_Diy.Content = diyimage;
            btn_Diy.Visibility = Visibility.Visible;
            btn_Diy.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e) { action(); };
        }
        /// <summary>
        /// Uses only the entry for the current security. An empty reply leaves the labels
        /// unchanged.
        /// </summary>
        private void OnHeaderReplied(Requestor Requestor, ReplyData data)
        {
            RealtimeReplyData reply = data as RealtimeReplyData;
            if (reply.data.Count == 0)
            {
                return;
            }
            this.dic = reply.data[security];
            // The rise percentage is sent to average listeners only when the reply contains that
            // field.
            if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Count() != 0 && dic.Keys.Contains(QuoteField.rise_percentage))
            {
                UpdateAvgHandle(dic[QuoteField.rise_percentage].ValueAs<double>());
            }

            string SecurityName = FieldTextConverter.Convert(security, QuoteField.security_name, dic.ConvertToObjectDic(), FieldValueFormat.Value_As_Specified);
            CodeLab.Content = security.Code.ToString();
            CellData = new CellData(SecurityName, "Brush.Transparent");
            int vl = SelfStockManager.instance.get_number_check(security.ToString());
            var CheckNumberCellData = new CellData(vl >= 0 ? (vl + 1).ToString() : string.Empty, GetSecurityCheckColorKey(security));
            CellData.extra = CheckNumberCellData;
            bool hasNote = WeldalioContextHelper.StickyNoteManager?.StickyNoteExist(security) == true;

            if (hasNote)
            {
                if (CellData.extra?.value == "-1" || string.IsNullOrEmpty(CellData.extra?.value))
                {
                    CellData.extra.Lbl_StickyNote = WeldalioContextHelper.StickyNoteManager.GetStickyNote(security);
                }
            }
            NameLab.CellDataText = CellData;
            // The name is stored and then raised through GetSecurityName, if anyone subscribed.
            this.SecurityName = SecurityName;
            if (GetSecurityName != null && this.GetSecurityName.GetInvocationList().Count() > 0)
            {
                GetSecurityName(this.SecurityName);
            }
            NameLab.SetSecurityNameResourceProperty(Control.ForegroundProperty, FieldColorKeyCoverter.Convert(security, QuoteField.security_name, dic.ConvertToObjectDic(), FieldValueColor.color_of_instument_category));
            NameLab.SetTxtNoteValueProperty(Control.MarginProperty, new Thickness(4, 0, -2, 0));
            NameLab.SetTxtNoteValueProperty(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            CodeLab.SetForegroundKey(FieldColorKeyCoverter.Convert(security, QuoteField.full_code, dic.ConvertToObjectDic(), FieldValueColor.color_of_basic_text_content));
            // Runs last, so the price row is drawn from the same reply as the name and code.
            UpdateInfo(dic);
        }
    }
}
