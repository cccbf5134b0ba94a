/*
 * Shows a one-line header strip for the current security: a currency icon, board and feature tags
 * with hover pop-ups, a delay tag, and a right-aligned trading-status text. Setting Security
 * decides whether the strip is visible, then DoRequestAsync reads the stop_brand quote field once,
 * fetches a halt reason when the code calls for one, maps the code to status text through GetText,
 * starts a realtime subscription and hands off to UpdateUIAsync. Later pushes go through
 * PushJob_Pushed, and the shared reason field steers both GetText and UpdateStatuBlock. Each tag's
 * icon and hover handlers are attached the first time that tag becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Table;
using Weldalio.UI;
using Weldalio.UI.Controls;
using GalvoLin.Abstractions;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using PageNames = Weldalio.Context.Misc.PageNames;


namespace Weldalio.Widgets
{
    public partial class HeaderTagWidget : Widget, ISecuritySettable, IWeekEventFont
    {
        /// <summary>
        /// Fields for the one-off snapshot in DoRequestAsync; of the reply, only stop_brand is read
        /// in this class.
        /// </summary>
        private static readonly List<QuoteField> RequestFields = new List<QuoteField>()
        {
            QuoteFields.security_name,
            QuoteFields.stop_brand,
        };

        /// <summary>
        /// Used both to subscribe in DoSubscriptionAsync and to decode pushes in PushJob_Pushed, so
        /// the two sides always work on the same field list.
        /// </summary>
        private static readonly List<QuoteField> SubscrFields = new List<QuoteField>()
        {
            QuoteFields.stop_brand,
        };

        /// <summary>
        /// Currency icon on the far left. It has no initial content; UpdateMoneyLabAsync sets both
        /// its content and its visibility.
        /// </summary>
        private readonly Label MoneyLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        /// <summary>
        /// This label and the other collapsed tags below start hidden and empty; UpdateUIAsync or
        /// GetMarketName makes them visible, and their IsVisibleChanged handlers then fill in the
        /// icon on first show.
        /// </summary>
        private readonly Label RZRQLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        private readonly Label KCBLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        private readonly Label CYBLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        private readonly Label LGTLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        private readonly Label GDRLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        private readonly Label CDRLab = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        /// <summary>
        /// Unlike the other tags this starts Visible, but it is only added to the layout when the
        /// DelayTagShow setting is on; UpdateMoneyLabAsync toggles it from the user's
        /// delayed-market list.
        /// </summary>
        private readonly Label DelayLabel = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Visible,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        /// <summary>
        /// Shown by GetMarketName only when the parent market is USKI; ShenZhenHKLabel below is the
        /// same for UZKI.
        /// </summary>
        private Label ShangHaiHKLabel { get; } = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,

        };
        private Label ShenZhenHKLabel { get; } = new Label
        {
            Margin = new Thickness(3, 0, 3, 0),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        /// <summary>
        /// Right-docked trading-status text; it is written only through UpdateStatuBlock, which
        /// also decides its colour, underline and tooltip.
        /// </summary>
        private readonly TextBlock StatuBlock = new TextBlock
        {
            TextAlignment = System.Windows.TextAlignment.Right,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(0, 0, 4, 0),
            Padding = new Thickness(0, 1, 0, 1)
        };
        /// <summary>
        /// A single text element that is both the delay pop-up's content and the source text for
        /// ShowDelayWindow. GetMarketName rewrites its text in place, so the cached pop-up always
        /// shows the current market's note.
        /// </summary>
        private readonly TextBlock DelayMarket = new TextBlock
        {
            MaxWidth = 100,
            TextAlignment = TextAlignment.Left,
            Padding = new Thickness(4),
        };

        /// <summary>
        /// REITs tags toggled by ShowSHSZLab. Their pop-ups go through the shared global tip of an
        /// ancestor rather than through pop-ups owned here.
        /// </summary>
        private Label SHLab { get; } = new Label
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        private Label SZLab { get; } = new Label
        {
            Margin = new Thickness(4, 0, 0, 0),
            Padding = new Thickness(0, 1, 0, 1),
            Visibility = Visibility.Collapsed,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
        };

        /// <summary>
        /// Pop-ups and their inner widgets are created on the first hover of their tag and reused
        /// afterwards; the widget fields let later hovers push the current security into them.
        /// </summary>
        private WeldalioPopUp lgtPopup;
        private WeldalioPopUp rzrqPopup;
        private WeldalioPopUp DelayPopup;
        private WeldalioPopUp KCBPopUp;
        private WeldalioPopUp CYBPopUp;
        private Widget CYBLabWidget;
        private Widget KCBLabWidget;
        private Widget lgt;
        private Widget rzrq;
        const string url = "http://activity.market-data.example/acmake/cache/1062.html";//沪深京分时异动页面地址
        /// <summary>
        /// Starts as Security.BadSecurity, which StartDataFeed tests with IsNullOrBad before it
        /// requests anything.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Halt or suspension reason text from RequestReason. When non-empty, GetText reports US
        /// and Hong Kong securities as closed and UpdateStatuBlock underlines the status with the
        /// reason as tooltip. It is cleared on each Security set and in StopDataFeed.
        /// </summary>
        private string reason;
        /// <summary>
        /// Holds at most one job: DoSubscriptionAsync stops and clears the list before adding the
        /// new subscription.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Last stop_brand string seen in a push; PushJob_Pushed drops pushes whose value equals
        /// it, so the UI and the reason request only run when the code actually changes.
        /// </summary>
        private string pre_findata = string.Empty;
        private WeldalioWindow web_window;

        #region chartgrid弹窗生成

        /// <summary>
        /// Builds the strip as a DockPanel: every tag docks left in the fixed order below and
        /// StatuBlock docks right. LastChildFill is false so the status text keeps its own width
        /// instead of filling the gap.
        /// </summary>
        public HeaderTagWidget(ViewableModule parent_module) : base(parent_module)
        {
            var headdock = new DockPanel
            {
                LastChildFill = false,
            };
            this.VerticalAlignment = VerticalAlignment.Center;
            headdock.AddChild(this.MoneyLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.SHLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.SZLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.CYBLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.RZRQLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.KCBLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.LGTLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.GDRLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.CDRLab, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.ShangHaiHKLabel, System.Windows.Controls.Dock.Left);
            headdock.AddChild(this.ShenZhenHKLabel, System.Windows.Controls.Dock.Left);
            // When DelayTagShow is off, DelayLabel never enters the layout and its handler is not
            // attached; UpdateMoneyLabAsync still sets its Visibility, but nothing appears.
            if (Helpers.GetSpecialConfig(Functions.DelayTagShow))
            {
                headdock.AddChild(this.DelayLabel, System.Windows.Controls.Dock.Left);
                this.DelayLabel.IsVisibleChanged += HandleDelayLabelLoaded;
            }
           
           
            // Height is derived from the smaller font key with factor 3; FontSizeChangedEvent
            // applies the same formula, so both must change together.
            this.StatuBlock.SetFontSizeKey(FontKeys.Smaller);
            this.Height = Helpers.SetHeight(FontKeys.Smaller, 3);
            headdock.AddChild(this.StatuBlock, System.Windows.Controls.Dock.Right);
            // Every IsVisibleChanged handler below is one-shot: it sets content and hover handlers
            // on the first show and then unsubscribes itself.
            this.LGTLab.IsVisibleChanged += HandleLGTVisibleChanged;
            this.RZRQLab.IsVisibleChanged += HandleRZRQLabVisibleChanged;
            this.KCBLab.IsVisibleChanged += HandleKCBLabVisibleChanged;
            this.GDRLab.IsVisibleChanged += HandleGDRLabVisibleChanged;
            this.CDRLab.IsVisibleChanged += HandleCDRLabVisibleChanged;
            this.CYBLab.IsVisibleChanged += HandleCYBLabVisibleChanged;
            this.ShangHaiHKLabel.IsVisibleChanged += HandleShangHaiConnectLabVisibleChanged;
            this.ShenZhenHKLabel.IsVisibleChanged += HandleShenZhenConnectLabVisibleChanged; ;
            this.SHLab.IsVisibleChanged += HandleSHLabVisibleChanged;
            this.SZLab.IsVisibleChanged += HandleSZLabVisibleChanged;

            this.SetBorderBrushKey(BrushKeys.L2);
            // Currency data for offshore trading can arrive after the first render; this
            // subscription lets Instance_receive_data_changed redraw the currency icon when it
            // does.
            OffshoreTradeData.instance.ReceiveDataChanged += Instance_receive_data_changed;
            this.MouseEnter += HeaderTagWidget_MouseEnter;
            this.BorderThickness = new Thickness(0, 0, 0, 1);

            this.Child = headdock;
        }

        /// <summary>
        /// On the first transition to visible, sets the icon and hooks hover; removing itself
        /// afterwards keeps later hide-and-show cycles from attaching MouseEnter and MouseLeave a
        /// second time, which would open and close the pop-up twice per hover.
        /// </summary>
        private void HandleCYBLabVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.CYBLab.Content = new WeldalioIconConst("DrawingGroup.Chuang");
                this.CYBLab.MouseEnter += CYBLab_MouseEnter;
                this.CYBLab.MouseLeave += CYBLab_MouseLeave;
                this.CYBLab.IsVisibleChanged -= HandleCYBLabVisibleChanged;
            }
        }

        /// <summary>
        /// Same one-shot pattern; this tag has a fixed 25 by 16 icon with no stretching and a
        /// resource-based tooltip, but no hover pop-up.
        /// </summary>
        private void HandleShangHaiConnectLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.ShangHaiHKLabel.Content = new WeldalioIconConst("DrawingGroup.HuGang")
                {
                    SizePattern = IconSizePattern.Pattern2,
                    Height = 16,
                    Width = 25,
                    Stretch = Stretch.None
                };
                this.ShangHaiHKLabel.set_text_tooltip("BidAskBoard.ShangHaiHKStockConnect");
                this.ShangHaiHKLabel.IsVisibleChanged -= HandleShangHaiConnectLabVisibleChanged;
            }
        }
        private void HandleShenZhenConnectLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.ShenZhenHKLabel.Content = new WeldalioIconConst("DrawingGroup.ZalmeVo")
                {
                    SizePattern = IconSizePattern.Pattern2,
                    Height = 16,
                    Width = 25,
                    Stretch = Stretch.None
                };
                this.ShenZhenHKLabel.set_text_tooltip("BidAskBoard.ShenZhenHKStockConnect");
                this.ShenZhenHKLabel.IsVisibleChanged -= HandleShenZhenConnectLabVisibleChanged;
            }
        }

        /// <summary>
        /// Closes the pop-up opened by CYBLab_MouseEnter. StaysOpen is true on these pop-ups, so
        /// they close only through this handler.
        /// </summary>
        private void CYBLab_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.CYBPopUp.IsOpen = false;
        }

        /// <summary>
        /// The pop-up is built on the first hover with three numbered quote fields plus
        /// QuoteFields.TGTQ. Because it is reused across securities, each hover checks the brief
        /// widget's security and replaces it when the header has moved to another one.
        /// </summary>
        private void CYBLab_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.CYBPopUp is null)
            {
                this.CYBPopUp = this.CreateKorCPopUp("BidAskBoard.CYBStock", new List<Core.Field>()
                {
                    new QuoteField(900024, "注册制", FieldDataType.String, TradeClass.Common),
                    new QuoteField(900012, "是否盈利", FieldDataType.String, TradeClass.Common),
                    new QuoteField(900023, "协议控制", FieldDataType.String, TradeClass.Common),
                    QuoteFields.TGTQ
                }, ref this.CYBLabWidget);
            }
            if ((this.CYBLabWidget as ISecuritySettable).Security != this.Security)
            {
                (this.CYBLabWidget as ISecuritySettable).Security = this.Security;
            }

            // Placement is set on every hover, directly below the tag.
            this.CYBPopUp.PlacementTarget = this.CYBLab;
            this.CYBPopUp.Placement = PlacementMode.Bottom;

            this.CYBPopUp.IsOpen = true;
        }


        /// <summary>
        /// Same one-shot pattern as the other tags, wiring the KCB hover pop-up.
        /// </summary>
        private void HandleKCBLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.KCBLab.Content = new WeldalioIconConst("DrawingGroup.KCB");
                this.KCBLab.MouseEnter += KCBLab_MouseEnter;
                this.KCBLab.MouseLeave += KCBLab_MouseLeave;
                this.KCBLab.IsVisibleChanged -= HandleKCBLabVisibleChanged;
            }
        }

        private void KCBLab_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.KCBPopUp.IsOpen = false;
        }

        /// <summary>
        /// Same flow as CYBLab_MouseEnter with a two-field list: one numbered quote field and
        /// QuoteFields.TGTQ.
        /// </summary>
        private void KCBLab_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.KCBPopUp is null)
            {
                this.KCBPopUp = this.CreateKorCPopUp("BidAskBoard.KCBStock", new List<Core.Field>()
                {
                    new QuoteField(900012, "是否盈利", FieldDataType.String, TradeClass.Common),
                    QuoteFields.TGTQ
                }, ref this.KCBLabWidget);
            }
            if ((this.KCBLabWidget as ISecuritySettable).Security != this.Security)
            {
                (this.KCBLabWidget as ISecuritySettable).Security = this.Security;
            }

            this.KCBPopUp.PlacementTarget = this.KCBLab;
            this.KCBPopUp.Placement = PlacementMode.Bottom;
            this.KCBPopUp.IsOpen = true;
        }

        /// <summary>
        /// Builds a blurred pop-up with a title line over a SecurityBrief widget that shows the
        /// given fields one per row in a single column. The created widget is handed back through
        /// the ref parameter so the caller can later update its security. The pop-up starts closed;
        /// callers set placement and open it.
        /// </summary>
        private WeldalioPopUp CreateKorCPopUp(string uitext, List<Core.Field> list, ref Widget widget)
        {
            var popup = new WeldalioPopUp
            {
                StaysOpen = true,
                IsOpen = false,
                PopupAnimation = PopupAnimation.Fade
            };

            var Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(1);
            Blurry.SetBorderBrushKey(BrushKeys.L1);


            var dock = new DockPanel()
            {
                LastChildFill = false
            };

            var block = new TextBlock()
            {
                Margin = new Thickness(4, 0, 4, 0),
            };
            block.set_ui_text(uitext);
            block.SetFontSizeKey(FontKeys.Smaller);
            dock.AddChild(block, System.Windows.Controls.Dock.Top);

            // The widget gets the header's current security right away, so the first hover already
            // shows data for it.
            widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            widget.Padding = new Thickness(4, 0, 4, 0);
            (widget as ISecuritySettable).Security = this.Security;
            widget.SetBackgroundKey(BrushKeys.Transparent);
            widget.CastGroup = WidgetGroups.InLayout;
            var fas_settable = widget as IFieldLayoutsSettable;
            var fas = new SecurityFieldAndLayouts
            {
                Fields = list,
            };
            // One column and one row per field: with four fields the layout is 1 by 4.
            fas.LabelLayout.column_count = 1;
            fas.LabelLayout.row_count = Convert.ToUInt32(list.Count);
            List<LabelConfig> labelconfig = new List<LabelConfig>();
            // Every field gets an identical label configuration, differing from the defaults only
            // in the smaller font.
            list.ForEach(it =>
            {
                labelconfig.Add(new LabelConfig(double.NaN, true, FieldValueColor.V5, FieldValueFormat.Datetime, FieldValueColor.V4, false)
                {
                    FontSizeKey = FontKeys.Smaller,
                    fontsize= Theme.Fonts.Smaller,
                });
            });
            fas.LabelLayout.label_configs = labelconfig;
            Blurry.Content = dock;
            Blurry.Width = 150;
            // Height follows the title line: title height times field count plus 4. For example an
            // 18 px title with four fields gives 18 × 4 + 4 = 76 px; the width stays fixed at 150.
            block.SizeChanged += (sender, e) =>
            {
                Blurry.Height = e.NewSize.Height * list.Count + 4;
            };
            dock.AddChild(widget, System.Windows.Controls.Dock.Top);
            // The layout is assigned after the widget is added to the dock.
            fas_settable.fields_and_layouts = fas;
            // The blur samples the main window's content as its background.
            Blurry.BlurContainer = Application.Current.MainWindow.Content as UIElement;
            popup.Child = Blurry;
            return popup;
        }
        /// <summary>
        /// One-shot icon set for the CDR tag; it has no hover behaviour. The GDR handler below is
        /// the same.
        /// </summary>
        private void HandleCDRLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.CDRLab.Content = new WeldalioIconConst("DrawingGroup.CDR");
                this.CDRLab.IsVisibleChanged -= HandleCDRLabVisibleChanged;
            }
        }

        private void HandleGDRLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.GDRLab.Content = new WeldalioIconConst("DrawingGroup.GDR");
                this.GDRLab.IsVisibleChanged -= HandleGDRLabVisibleChanged;
            }
        }

        /// <summary>
        /// One-shot wiring for the delay tag. The click handler reads DelayTagWeb at click time, so
        /// a changed setting takes effect without rewiring; each click opens a new window through
        /// ShowDelayWindow.
        /// </summary>
        private void HandleDelayLabelLoaded(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.DelayLabel.MouseEnter += DelayLabel_MouseEnter;
                this.DelayLabel.PreviewMouseLeftButtonDown += (sender, e2) =>
                {
                    if (Helpers.GetSpecialConfig(Functions.DelayTagWeb))
                    {
                        ShowDelayWindow();
                    }
                };

                this.DelayLabel.MouseLeave += DelayLabel_MouseLeave;
                this.DelayLabel.IsVisibleChanged -= HandleDelayLabelLoaded;
            }
        }
        #endregion

        /// <summary>
        /// One-shot icon and hover wiring for the LGT tag, like the other tags.
        /// </summary>
        private void HandleLGTVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.LGTLab.Content = new WeldalioIconConst("DrawingGroup.LuGuTong");
                this.LGTLab.MouseEnter += LGTLab_MouseEnter;
                this.LGTLab.MouseLeave += LGTLab_MouseLeave;
                this.LGTLab.IsVisibleChanged -= HandleLGTVisibleChanged;
            }
        }

        /// <summary>
        /// One-shot icon and hover wiring for the RZRQ tag, like the other tags.
        /// </summary>
        private void HandleRZRQLabVisibleChanged(object obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.RZRQLab.Content = new WeldalioIconConst("DrawingGroup.RZRQ");
                this.RZRQLab.MouseEnter += RZRQLab_MouseEnter;
                this.RZRQLab.MouseLeave += RZRQLab_MouseLeave;
                this.RZRQLab.IsVisibleChanged -= HandleRZRQLabVisibleChanged;
            }
        }

        /// <summary>
        /// If the pointer has moved from the tag onto the pop-up itself, the pop-up stays open; the
        /// pop-up's own MouseLeave handler from BlurryDelayToolTip closes it later. This lets the
        /// user move the mouse from the tag into the pop-up.
        /// </summary>
        private void DelayLabel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.DelayPopup is null) { return; }
            if (this.DelayPopup.IsMouseOver)
            {
                this.DelayPopup.IsOpen = true;
                return;
            }
            this.DelayPopup.IsOpen = false;
        }

        /// <summary>
        /// Built once and placed below the tag; later hovers only reopen it.
        /// </summary>
        private void DelayLabel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.DelayPopup is null)
            {
                this.DelayPopup = this.BlurryDelayToolTip();
                this.DelayPopup.PlacementTarget = this.DelayLabel;
                this.DelayPopup.Placement = PlacementMode.Bottom;
            }
            this.DelayPopup.IsOpen = true;
        }

        private void RZRQLab_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.rzrqPopup is null) { return; }
            this.rzrqPopup.IsOpen = false;
        }

        /// <summary>
        /// The pop-up holds a DataAnalysis widget with two charts. It is anchored to the whole
        /// header, not to the tag, and then shifted by the tag's x position within the header, so a
        /// tag at x = 120 gives HorizontalOffset 120 and the pop-up's left edge lines up with the
        /// tag.
        /// </summary>
        private void RZRQLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.rzrqPopup is null)
            {
                this.rzrq = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);

                this.rzrqPopup = MakeBlurryPopup(this.rzrq, DataAnalysis.RZYEDataChart, DataAnalysis.RQYEDataChart);
                this.rzrqPopup.PlacementTarget = this;
                this.rzrqPopup.Placement = PlacementMode.Bottom;
            }
            // The charts receive the current security on every hover because the widget is shared
            // across securities.
            this.rzrqSecuritySet(this.Security);
            this.rzrqPopup.IsOpen = true;

            var offset = this.RZRQLab.TransformToAncestor(this).Transform(new Point(0, 0));
            this.rzrqPopup.HorizontalOffset = offset.X;

            //埋点
            WeldalioBratenor.Current.SendActionInPage(25111, BratenorInputDevice.MouseHover, BratenorUserInput.HoverTab,
                                                      BratenorBurying.NeedBurying, "融资融券", "盘口");
        }

        /// <summary>
        /// Unlike RZRQ, the LGT tracking event is sent when the pointer leaves the tag.
        /// </summary>
        private void LGTLab_MouseLeave(Object sender, MouseEventArgs e)
        {
            if (this.lgtPopup is null) { return; }
            this.lgtPopup.IsOpen = false;

            WeldalioBratenor.Current.SendActionInPage(25112, BratenorInputDevice.MouseHover, BratenorUserInput.HoverTab,
                                                    BratenorBurying.NeedBurying, "陆股通", "盘口");
        }

        /// <summary>
        /// Same anchoring as RZRQ with a single chart; the offset is computed before the pop-up
        /// opens.
        /// </summary>
        private void LGTLab_MouseEnter(Object sender, MouseEventArgs e)
        {
            if (this.lgtPopup is null)
            {
                this.lgt = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
                this.lgtPopup = MakeBlurryPopup(lgt, DataAnalysis.NorthernFundsChart);
                this.lgtPopup.PlacementTarget = this;
                this.lgtPopup.Placement = PlacementMode.Bottom;
            }
            this.LgtSecuritySet(this.Security);

            var offset = this.LGTLab.TransformToAncestor(this).Transform(new Point(0, 0));
            this.lgtPopup.HorizontalOffset = offset.X;

            this.lgtPopup.IsOpen = true;
        }

        /// <summary>
        /// Wraps a DataAnalysis widget in a blurred pop-up. Once the analysis types are assigned,
        /// every chart in Charts is switched to the display template. The size follows the chart
        /// count: width 300 and height count × 180, so one chart gives 180 px and two give 360 px.
        /// </summary>
        private WeldalioPopUp MakeBlurryPopup(Widget chartgrid,params DataAnalysis[] dataAnalysis)
        {
            var popup = new WeldalioPopUp
            {
                StaysOpen = true,
                IsOpen = false,
                PopupAnimation = PopupAnimation.Fade
            };
            (chartgrid as IDataAnalysisConfigurable).DataAnalysisTypes = dataAnalysis;
            foreach (var it in (chartgrid as IDataAnalysisConfigurable).Charts)
            {
                ((it as ITemplateConfiguarable)).TemplateStyle = TemplateStyle.Display;
            }
            // With exactly two charts the grid is resized to 1, 2 with a 4 px cell margin; other
            // counts keep the widget's own grid.
            if (dataAnalysis.Length == 2)
            {
                (chartgrid as IDataAnalysisConfigurable).CellMargin = new GridLength(4);
                (chartgrid as IDataAnalysisConfigurable).Resize(1, 2);
            };
            chartgrid.SetBackgroundKey(BrushKeys.Transparent);
            var Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            Blurry.Content = chartgrid;
            Blurry.Width = 300;
            Blurry.Height = dataAnalysis.Length * 180;
            Blurry.BlurContainer = Application.Current.MainWindow.Content as UIElement;

            popup.Child = Blurry;
            return popup;
        }
       
        /// <summary>
        /// 毛玻璃toopic
        /// </summary>
        private BlurryUserControl BlurryReasonToolTip(string s)
        {
            // The reason text goes through the DateTime converter, then wraps inside a 100 px
            // column. The blur panel copies the text block's actual size on each size change, so
            // it always matches the wrapped text.
            var block = new TextBlock()
            {
                MaxWidth = 100,
                TextAlignment = TextAlignment.Left,
                Padding = new Thickness(4),
            };
            block.SetBackgroundKey(BrushKeys.Transparent);
            block.TextWrapping = TextWrapping.Wrap;
            block.Text = FieldTextConverter.Convert(FieldDataType.DateTime, s, null);
            var Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            Blurry.Content = block;
            block.SizeChanged += (sender, e) =>
            {
                Blurry.Height = (sender as TextBlock).ActualHeight;
                Blurry.Width = (sender as TextBlock).ActualWidth;
            };
            Blurry.Margin = new Thickness(-6, -4, -6, -4);
            Blurry.BlurContainer = Application.Current.MainWindow.Content as UIElement;
            return Blurry;
        }

        /// <summary>
        /// The delay tag's window (a click, where the DelayTagWeb setting is on): the delayed market's note that the
        /// tag's pop-up shows, in a window of its own owned by the main window (the new header's delay tag opens the same).
        /// </summary>
        private void ShowDelayWindow() => ShowDelayWindow(this.DelayMarket.Text);

        /// <summary>
        /// Static, so the other header can open it too. Each call creates a new window owned by the
        /// main window and sized to its text; Show keeps it modeless.
        /// </summary>
        internal static void ShowDelayWindow(string text)
        {
            var note = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
            note.SetFontSizeKey(FontKeys.Smaller);
            new WeldalioWindow
            {
                Owner = Application.Current.MainWindow,
                Content = note,
                SizeToContent = SizeToContent.WidthAndHeight,
            }.Show();
        }

        /// <summary>
        /// Reuses the DelayMarket field as content rather than a copy. An element can have only one
        /// visual parent, so this must run only once; DelayLabel_MouseEnter caches the result.
        /// </summary>
        private WeldalioPopUp BlurryDelayToolTip()
        {
            this.DelayMarket.SetBackgroundKey(BrushKeys.Transparent);
            this.DelayMarket.TextWrapping = TextWrapping.Wrap;
            this.DelayMarket.SetFontSizeKey(FontKeys.Smaller);
            var popup = new WeldalioPopUp
            {
                StaysOpen = true,
                IsOpen = false,
                PopupAnimation = PopupAnimation.Fade
            };

            var Blurry = new BlurryUserControl();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(0);
            Blurry.Magnification = 0.25;
            Blurry.BlurRadius = 5;
            Blurry.Content = DelayMarket;
            // Closes the pop-up when the pointer leaves its panel; together with
            // DelayLabel_MouseLeave this closes it from either side.
            Blurry.MouseLeave += (sender, e) =>
            {
                if (!(popup is null))
                {
                    popup.IsOpen = false;
                }

            };
            // This size hook is on the shared DelayMarket block, so it is added once along with
            // the pop-up.
            this.DelayMarket.SizeChanged += (sender, e) =>
            {
                Blurry.Height = (sender as TextBlock).ActualHeight;
                Blurry.Width = (sender as TextBlock).ActualWidth;
            };
            Blurry.BlurContainer = Application.Current.MainWindow.Content as UIElement;
            popup.Child = Blurry;
            return popup;
        }
        /// <summary>
        /// Sends a tracking event whenever the pointer enters any part of the header.
        /// </summary>
        private void HeaderTagWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            WeldalioBratenor.Current.SendActionAnywhere(25086, PageNames.QuotationPage,
            BratenorInputDevice.MouseHover, BratenorUserInput.HoverTab, BratenorBurying.NeedBurying, "远航版标签");
        }

        /// <summary>
        /// Always reports true; assigned values are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return true;
            }
            set
            {

            }
        }

        /// <summary>
        /// Any assignment, even the same security again, re-evaluates visibility and re-requests.
        /// The widget is shown only for the listed markets or for NewThree/Beijing markets. Markets
        /// that pass here but match none of DoRequestAsync's tests still get a refresh, with status
        /// "--" and no subscription.
        /// </summary>
        public Security Security
        {
            get
            {
                return this._security;
            }
            set
            {
                this._security = value;
                if (value.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShenzhenStockB,
                    Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.ShanghaiRisk, Markets.QuitArrange,
                    Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD,
                    Markets.HongkongStock, Markets.HongkongStockG, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS,
                    Markets.UsaNyse, Markets.UsaUnyc, Markets.USKM, Markets.USKG, Markets.UZKM, Markets.UZKT, Markets.USKT) || value.Market.IsOneOfNewThreeOrBeiJing())
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }

                // IsVisible also depends on ancestors, so under a hidden parent the request waits
                // for StartDataFeed. The reason is cleared first so the previous security's halt
                // reason cannot decorate the new status.
                if (!this.IsVisible) { return; }
                this.reason = null;
                this.DoRequestAsync();
            }
        }

        /// <summary>
        /// Does nothing until the first LGT hover has created the widget; after that, every chart
        /// gets the security. rzrqSecuritySet below does the same for the RZRQ widget.
        /// </summary>
        private void LgtSecuritySet(Security security)
        {
            if (!(lgt is null))
            {
                foreach (var it in ((lgt as IDataAnalysisConfigurable).Charts))
                {
                    (it as ISecuritySettable).Security = security;
                }
            }
        }

        private void rzrqSecuritySet(Security security)
        {
            if (!(rzrq is null))
            {
                foreach (var it in ((rzrq as IDataAnalysisConfigurable).Charts))
                {
                    (it as ISecuritySettable).Security = security;
                }
            }
        }

        /// <summary>
        /// Maps a stop_brand code to status text by exchange; anything unmatched stays "--". The
        /// checks run in order, so earlier tests win. For Shanghai, a '0' in the third position
        /// beats every prefix: "T10" gives 未上市 (not listed), while "T11" gives 连续竞价 (continuous
        /// auction).
        /// </summary>
        private string GetText(string StopBrandStr)
        {
            string statu = "--";
            if (this.Security.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                // Every caller in this class passes at least three characters, which the index-2
                // read below relies on.
                if (StopBrandStr == null || StopBrandStr.Length < 2)
                {
                    return statu;
                }

                string cc2 = StopBrandStr.Substring(0, 2); //C1盘前集合 T1连续竞价
                if (StopBrandStr[2] == '0')
                {
                    statu = "未上市";
                }
                else if (cc2 == "C1")
                {
                    statu = "盘前集合竞价";
                }
                else if (cc2 == "T1")
                {
                    statu = "连续竞价";
                }
                else if (StopBrandStr[0] == 'E')
                {
                    statu = "闭市";
                }
                else if (StopBrandStr[0] == 'P')
                {
                    statu = "停牌";
                }
                else if (StopBrandStr[0] == 'M')
                {
                    statu = "可恢复交易熔断";
                }
                else if (StopBrandStr[0] == 'N')
                {
                    statu = "不可恢复交易熔断";
                }
                else if (StopBrandStr[0] == 'U')
                {
                    statu = "收盘集合竞价";
                }
                else if (StopBrandStr[0] == 'A')
                {
                    statu = "连续竞价关闭";
                }
                else if (StopBrandStr[0] == 'H')
                {
                    statu = "盘后固价";
                }
            }
            else if (this.Security.Market.ParentMarket == Markets.ShenzhenIndex)
            {
                if (StopBrandStr == null || StopBrandStr.Length < 2)
                {
                    return statu;
                }

                // For Shenzhen, a '1' in the second position means suspended before any other
                // test, so "T1x" reads as 停牌 (suspended), not continuous auction.
                string cc2 = StopBrandStr.Substring(0, 2);
                if (cc2[1] == '1')
                {
                    statu = "停牌";
                }
                else if (cc2 == "O0")
                {
                    statu = "盘前集合竞价";
                }
                else if (cc2 == "T0")
                {
                    statu = "连续竞价";
                }
                else if (cc2 == "V0")
                {
                    statu = "波动性中断";
                }
                else if (StopBrandStr[0] == 'B')
                {
                    statu = "连续竞价";
                }
                else if (StopBrandStr[0] == 'C')
                {
                    statu = "收盘集合竞价";
                }
                else if (StopBrandStr[0] == 'E')
                {
                    statu = "闭市";
                }
                else if (StopBrandStr[0] == 'H')
                {
                    statu = "临时停牌";
                }
                else if (StopBrandStr[0] == 'A')
                {
                    statu = "盘后固价";
                }
            }
            else if (this.Security.Market.IsOneOfUsa())
            {
                // For US securities, a known reason overrides the phase: the status becomes 闭市
                // (closed) no matter what the code says.
                if (StopBrandStr == null || StopBrandStr.Length < 3)
                {
                    return statu;
                }
                string usstat = StopBrandStr.Substring(0, 3);
                statu = string.IsNullOrEmpty(this.reason) ? this.usJudge(usstat) : "闭市";
            }
            else if (this.Security.Market.IsOneOfHongkong())//港股
            {
                if (StopBrandStr == null || StopBrandStr.Length < 3)
                {
                    return statu;
                }
                string hkstat = StopBrandStr.Substring(0, 3);
                statu = string.IsNullOrEmpty(this.reason) ? this.ukJudge(hkstat) : "闭市";
            }
            return statu;
        }

        /// <summary>
        /// The first character picks the US session phase, and a '1' in the second position then
        /// overrides it with suspended. For example "O00" gives the intraday phase, while "O10"
        /// gives 停牌.
        /// </summary>
        private string usJudge(string stop)//美股
        {
            string statu = "--";
            if (stop[0] == 'P')
            {
                statu = "盘前交易阶段";
            }
            else if (stop[0] == 'O')
            {
                statu = "盘中交易阶段";
            }
            else if (stop[0] == 'B')
            {
                statu = "盘后交易阶段";
            }
            else if (stop[0] == 'C')
            {
                statu = "闭市";
            }
            if (stop[1] == '1')
            {
                statu = "停牌";
            }
            return statu;
        }
        /// <summary>
        /// Same scheme for Hong Kong: 'O', 'D' and 'Z' all mean pre-open, and a '1' in the second
        /// position overrides everything with suspended.
        /// </summary>
        private string ukJudge(string stop)//港股
        {
            string statu = "--";
            if (stop[0] == 'O' || stop[0] == 'D' || stop[0] == 'Z')
            {
                statu = "开市前阶段";
            }
            else if (stop[0] == 'T')
            {
                statu = "持续交易时段";
            }
            else if (stop[0] == 'C')
            {
                statu = "收市竞价";
            }
            else if (stop[0] == 'B')
            {
                statu = "闭市";
            }
            if (stop[1] == '1')
            {
                statu = "停牌";
            }
            return statu;
        }

        /// <summary>
        /// Despite its name it returns nothing. It writes the delay note into DelayMarket and
        /// toggles the two connect labels. The Shanghai, Shenzhen and both US parent markets share
        /// the same resource key, and the Hong Kong, USKI and UZKI parents use the HK key. Other
        /// markets keep whatever note was there before.
        /// </summary>
        private void GetMarketName()
        {
            if (this.Security.Market.ParentMarket == Markets.ShanghaiIndex)
            {
                this.DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            //深市
            else if (this.Security.Market.ParentMarket == Markets.ShenzhenIndex)
            {
                this.DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            //港股
            else if (this.Security.Market.ParentMarket.IsOneOf(Markets.HongkongIndex, Markets.USKI, Markets.UZKI))
            {
                this.DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayHKMarketText"));
            }
            //美股
            else if (this.Security.Market.ParentMarket == Markets.UsaUnyi)
            {
                this.DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            else if (this.Security.Market.ParentMarket == Markets.UsaUnqi)
            {
                this.DelayMarket.set_ui_text(Helpers.GetSpecialResourceKey("BidAskBoard.DelayUSMarketText"));
            }
            this.ShangHaiHKLabel.Visibility = this.Security.Market.ParentMarket == Markets.USKI ? Visibility.Visible : Visibility.Collapsed;
            this.ShenZhenHKLabel.Visibility = this.Security.Market.ParentMarket == Markets.UZKI ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// async void, so failures are not observed by callers. Only the listed market groups are
        /// requested; every other market goes straight to UpdateUIAsync with "--" and no
        /// subscription.
        /// </summary>
        private async void DoRequestAsync()
        {
            string StatuText = "--";
            if (this.Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShenzhenStockB,
                Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR, Markets.ShanghaiRisk) || this.Security.Market.IsOneOfUsa() ||
                this.Security.Market.IsOneOfHongkong() || this.Security.Market.IsOneOfFund() || this.Security.Market.IsOneofBonds())
            {
                // The snapshot, subscription and push lookup all use GetTargetSecurity, so US
                // listings are queried under the same substituted market everywhere.
                var needtocache = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { GetTargetSecurity(this.Security) }, RequestFields));

                if (needtocache.Data.ContainsKey(GetTargetSecurity(this.Security)))
                {
                    var findata = needtocache.Data[GetTargetSecurity(this.Security)];
                    if (findata.ContainsKey(QuoteFields.stop_brand))
                    {
                        string StopBrandStr = findata[QuoteFields.stop_brand].ValueAsString();
                        if (StopBrandStr != null && StopBrandStr.Length >= 3)
                        {
                            string statu3 = StopBrandStr.Substring(0, 3);
                            // A reason is fetched when the third character is '2', or for US codes
                            // starting "C2" and Hong Kong codes starting "B2". For example "P02"
                            // triggers it on any market. The reason is awaited before GetText,
                            // because GetText reads it.
                            if ((this.Security.Market.IsOneOfUsa() && StopBrandStr.StartsWith("C2")) ||
                                (this.Security.Market.IsOneOfHongkong() && StopBrandStr.StartsWith("B2")) || statu3[2] == '2')
                            {
                                this.reason = await RequestReason();
                            }
                            StatuText = this.GetText(StopBrandStr);
                        }
                    }
                }
                // Runs after each request so the live subscription always matches the security
                // that was just requested.
                this.DoSubscriptionAsync();
            }
            // Runs even when the request was skipped, so the tags and currency still refresh for
            // every market.
            this.UpdateUIAsync(StatuText);
        }


        /// <summary>
        /// With no reason, the text is plain in the C2 colour with no tooltip. With a reason, it is
        /// underlined in the data-value colour and gets a newly built blurred tooltip holding the
        /// reason.
        /// </summary>
        private void UpdateStatuBlock(string text)
        {
            this.StatuBlock.Text = FieldTextConverter.Convert(FieldDataType.DateTime, text, null);
            if (string.IsNullOrEmpty(this.reason))
            {
                this.StatuBlock.SetForegroundKey(BrushKeys.C2);
                this.StatuBlock.TextDecorations = null;
                this.StatuBlock.ToolTip = null;
            }
            else
            {
                this.StatuBlock.SetForegroundKey(BrushKeys.DataFieldValue);
                this.StatuBlock.TextDecorations = TextDecorations.Underline;
                this.StatuBlock.ToolTip = BlurryReasonToolTip(reason);
            }
        }

        /// <summary>
        /// Order matters: the status text first, then tag visibility, where a tag's first show
        /// triggers its one-shot icon wiring. Then come the delay note, the REITs tags and, after
        /// waiting on HasDataAsync, the currency icon, since UpdateMoneyLabAsync reads the same
        /// offshore data.
        /// </summary>
        private async void UpdateUIAsync(string text)
        {
            this.UpdateStatuBlock(text);
            bool lgt = this.Security.IsLgt();
            bool rzrq = this.Security.IsRzrq();
            bool kcb = SecurityToBlock.instance.IsKCBSecurity(this.Security);
            bool gdr = SecurityToBlock.instance.IsGdrSecurity(this.Security);
            bool cdr = SecurityToBlock.instance.IsCdrSecurity(this.Security);
            bool cyb = SecurityToBlock.instance.IsCYBSecurity(this.Security);
            this.LGTLab.Visibility = lgt ? Visibility.Visible : Visibility.Collapsed;
            this.RZRQLab.Visibility = rzrq ? Visibility.Visible : Visibility.Collapsed;
            this.KCBLab.Visibility = kcb ? Visibility.Visible : Visibility.Collapsed;
            this.GDRLab.Visibility = gdr ? Visibility.Visible : Visibility.Collapsed;
            this.CDRLab.Visibility = cdr ? Visibility.Visible : Visibility.Collapsed;
            this.CYBLab.Visibility = cyb ? Visibility.Visible : Visibility.Collapsed;
            this.GetMarketName();
            ShowSHSZLab();
            await OffshoreTradeData.instance.HasDataAsync(this.Security);
            this.UpdateMoneyLabAsync();
        }

        /// <summary>
        /// At most one REITs tag is shown: Shanghai REITs is tested first and turns on SHLab,
        /// Shenzhen REITs turns on SZLab, and anything else hides both.
        /// </summary>
        private void ShowSHSZLab()
        {
           var visibilityREITs = Visibility.Collapsed;
           var visibilityCDR = Visibility.Collapsed;
            if (SecurityToBlock.instance.IsSHREITs(_security))
            {
                visibilityREITs = Visibility.Visible;
            }
            else if (SecurityToBlock.instance.IsSZREITs(_security))
            {
                visibilityCDR = Visibility.Visible;
            }
            SHLab.Visibility = visibilityREITs;
            SZLab.Visibility = visibilityCDR;
        }

        /// <summary>
        /// First picks a base currency from the market group. Fund and bond markets show CNY only
        /// for KZZ or ETF securities and otherwise hide the icon. Hong Kong uses CNY for CNY-traded
        /// securities and HKD for the rest. Markets in no group leave the icon unchanged.
        /// </summary>
        private async void UpdateMoneyLabAsync()
        {
            if (this.Security.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShanghaiStockA, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShenzhenStockB, Markets.ShanghaiStockB, Markets.ShenzhenCDR, Markets.ShanghaiCDR))
            {
                MoneyLab.Visibility = Visibility.Visible;
                StatuBlock.Visibility = Visibility.Visible;
                this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.CNY");
                this.MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
            }
            else if (this.Security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund, Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                if (SecurityToBlock.instance.IsKZZSecurity(Security) || SecurityToBlock.instance.IsETFSecurity(Security))
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.CNY");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                    MoneyLab.Visibility = Visibility.Visible;
                }
                else
                {
                    MoneyLab.Visibility = Visibility.Collapsed;
                }
                StatuBlock.Visibility = Visibility.Visible;
            }
            else if (this.Security.Market.IsOneOfUsa())
            {
                MoneyLab.Visibility = Visibility.Visible;
                StatuBlock.Visibility = Visibility.Visible;
                this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.USD");
                this.MoneyLab.set_text_tooltip("BidAskBoard.USDMoney");
            }
            else if (this.Security.Market.IsOneOfHongkong())
            {
                StatuBlock.Visibility = Visibility.Visible;
                MoneyLab.Visibility = Visibility.Visible;
                if (SecurityToBlock.instance.IsHKCNYSecurity(Security))
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.CNY");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                }
                else
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.HKD");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.HKDMoney");
                }
            }

            // Parent ids 184 and 200 are folded into 168 before the lookup, so they share 168's
            // entry: parent 200 is checked as "168".
            uint market_parent = this.Security.Market.ParentOldId;
            if(market_parent == 184 || market_parent == 200)
            {
                market_parent = 168;
            }

            // The delay tag follows the user's passport list of delayed markets, matched as
            // strings.
            if (DataCenter.Current.UserToken.AuthPassport.GetDelayMarketList().Contains(market_parent.ToString()))
            {
                DelayLabel.Visibility = Visibility.Visible;
                DelayLabel.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.YanShiFlag");
            }
            else
            {
                DelayLabel.Visibility = Visibility.Collapsed;
            }
            //离岸币种变化
            var offsdata = await OffshoreTradeData.instance.GetDataAsync(this.Security);
            if (!(offsdata is null))
            {
                if (offsdata.CurCode == "CNY")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.CNY");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.CNYMoney");
                }
                else if (offsdata.CurCode == "USD")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.USD");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.USDMoney");
                }
                else if (offsdata.CurCode == "HKD")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.HKD");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.HKDMoney");
                }
                else if (offsdata.CurCode == "EUR")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.EUR");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.EURMoney");
                }
                else if (offsdata.CurCode == "GBP")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.GBP");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.GBPMoney");
                }
                else if (offsdata.CurCode == "GPX")
                {
                    this.MoneyLab.Content = new Weldalio.UI.Controls.WeldalioIconConst("DrawingGroup.GBX");
                    this.MoneyLab.set_text_tooltip("BidAskBoard.GPXMoney");
                }
            }
        }
        /// <summary>
        /// Fires for any change in the offshore data, so it re-reads the data for the current
        /// security rather than using the event arguments; hidden strips skip the work.
        /// </summary>
        private void Instance_receive_data_changed(object e, EventArgs args)
        {
            if (this.IsVisible)
            {
                this.UpdateMoneyLabAsync();
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. Stopping and clearing first leaves at most one live
        /// subscription, and a hidden strip ends with none.
        /// </summary>
        private void DoSubscriptionAsync()
        {
            this.push_jobs?.Stop();
            this.push_jobs?.Clear();
            if (this.IsVisible == false) { return; }
            var job = NewProtocol.DataCenter.SubscribeRealtimeV2(this.GetTargetSecurity(this.Security), SubscrFields);
            job.Pushed += this.PushJob_Pushed;
            this.push_jobs.Add(job);
        }



        /// <summary>
        /// Returns the reason only for a reply whose "code" is 0 and whose "data" is not empty. For
        /// example {"code":0,"data":null} gives null, because a JSON null element prints as an
        /// empty string. Any exception, including non-JSON text such as the "--" from
        /// GetClosedReason or a missing property, is reported to the APM centre and yields null.
        /// </summary>
        private async Task<string> RequestReason()
        {
            try
            {
                //停牌或熔断的具体原因：
                var reasonresponse = await GetClosedReason();
                if (reasonresponse != null)
                {
                    using (var reason = JsonDocument.Parse(reasonresponse))
                    {
                        JsonElement root = reason.RootElement;
                        string code = root.GetProperty("code").ToString();
                        if (Convert.ToInt32(code) == 0)
                        {
                            JsonElement data = root.GetProperty("data");

                            if (string.IsNullOrEmpty(data.ToString()))
                            {
                                return null;
                            }
                            else
                            {
                                return data.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                var info = new WidgetStatisticInfo()
                {
                    WidgetName = "HeaderTagWidget",
                    Business = "RequestReason"
                };
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, exp);
            }
            return null;
        }

        /// <summary>
        /// Only US and Hong Kong securities set the query values. US uses the security's own code,
        /// while Hong Kong needs a server code and returns "--" without a request when none is
        /// found.
        /// </summary>
        public async Task<string> GetClosedReason()
        {
            string market = string.Empty;
            string stockcode = string.Empty;
            if (this.Security.Market.IsOneOfUsa())
            {
                market = "usk";
                stockcode = this.Security.Code.ToString();
            }
            else if (this.Security.Market.IsOneOfHongkong())
            {
                var servercode = await GetServerCode(this.Security);
                if (servercode is null)
                {
                    return "--";
                }
                market = "hk";
                stockcode = servercode;
            }
            string net_path = $"https://zx.market-data.example/offshoretrade/status/reason?code={stockcode}&market={market}";
            return await Globals.HttpGetStringAsync(net_path);
        }

        /// <summary>
        /// Prefers the stock code from the offshore data for the current security. Otherwise it
        /// queries securities by code and takes the first result's display code, or null when the
        /// query returns nothing.
        /// </summary>
        public async Task<string> GetServerCode(Security sec)
        {
            var data = await OffshoreTradeData.instance.GetDataAsync(this.Security);
            if (data is null)
            {
                var codelistdata = new Weldalio.Core.CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(sec.Code.ToString()));
                if (codelistdata.data.Count > 0)
                {
                    return codelistdata.data.First().code_display;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                return data.StockCode;
            }
        }

        /// <summary>
        /// Handles only pushes that touch the target security and a changed stop_brand. The UI work
        /// is marshalled to the dispatcher; since the lambda is async, Invoke returns at its first
        /// await and the reason request finishes later on the UI thread. Pushed codes shorter than
        /// three characters update pre_findata but not the display.
        /// </summary>
        private void PushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            if (((data_response as DataResponseV2).AsPushChanged()).ContainsKey(GetTargetSecurity(this.Security)))
            {
                var data = new GenericSubscribePushData(data_response as DataResponseV2, SubscrFields).find_data_by_security(GetTargetSecurity(this.Security));
                if (data != null && data.ContainsKey(QuoteFields.stop_brand))
                {
                    var stopbrand = data[QuoteFields.stop_brand].ValueAsString();
                    if (string.Equals(this.pre_findata, stopbrand)) { return; }
                    this.pre_findata = stopbrand;
                    this.Dispatcher.Invoke(new Action(async () =>
                    {
                        if (stopbrand != null && stopbrand.Length >= 3)
                        {
                            string statu3 = stopbrand.Substring(0, 3);
                            if ((this.Security.Market.IsOneOfUsa() && stopbrand.StartsWith("C2")) ||
                            (this.Security.Market.IsOneOfHongkong() && stopbrand.StartsWith("B2")) || statu3[2] == '2')
                            {
                                // Same trigger rule as DoRequestAsync; the reason is stored before
                                // GetText because GetText reads it.
                                var reason = await this.RequestReason();
                                this.reason = reason;
                                var statu = this.GetText(stopbrand);
                                UpdateStatuBlock(statu);
                            }
                            else
                            {
                                // A code that no longer calls for a reason clears the old one,
                                // which removes the underline and tooltip.
                                this.reason = null;
                                UpdateStatuBlock(GetText(stopbrand));
                            }
                        }
                    }));
                }
            }

        }

        /// <summary>
        /// NYSE and Ames listings map to UsaBatsNyse, and the two Nasdaq markets map to
        /// UsaBatsNsdq, keeping the code. Every other security passes through unchanged.
        /// </summary>
        private Security GetTargetSecurity(Security sec)
        {
            if (sec.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
            {
                return new Security(Markets.UsaBatsNyse, sec.Code);
            }
            else if (sec.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ))
            {
                return new Security(Markets.UsaBatsNsdq, sec.Code);
            }
            return sec;
        }

        /// <summary>
        /// Placeholder layout with one label reading 标签 (tag) in the default font.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var layout = new UserControl
            {
                Content = new Label
                {
                    Content = "标签",
                },
            };

            layout.SetDefaultFontConfig();

            return layout;
        }

        /// <summary>
        /// Only two-character market strings count. The feeds restart when that string occurs at
        /// index 1 of the current market's text; for example "HK" matches a market text "xHK" but
        /// not "HKx". Both the base data feed and the offshore feed restart.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if (!Weldalio.Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
                {
                    base.RestartDataFeed();
                    Weldalio.Sdk.OffshoreTradeData.instance.RestartDataFeedAsync();
                }
            }
        }

        /// <summary>
        /// Repeats the full request path for the current security; a bad or null security does
        /// nothing.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Weldalio.Core.Security.IsNullOrBad(this.Security)) { return; }
            this.DoRequestAsync();
        }

        /// <summary>
        /// Ends the live subscription and clears the reason but leaves the displayed status as it
        /// is.
        /// </summary>
        public override void StopDataFeed()
        {
            this.push_jobs?.Stop();
            this.push_jobs?.Clear();
            this.reason = null;
        }

        /// <summary>
        /// Must match the constructor's height formula.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            this.Height = Weldalio.Sdk.Helpers.SetHeight(FontKeys.Smaller, 3);
        }

        /// <summary>
        /// One-shot wiring for the Shanghai REITs tag. Leaving goes to the shared OnIconMouseLeave
        /// because the pop-up lives in the ancestor's global tip; the SZLab handler below does the
        /// same.
        /// </summary>
        private void HandleSHLabVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.SHLab.Content = new WeldalioIconConst("DrawingGroup.Hu");
                this.SHLab.MouseEnter += SHLab_MouseEnter;
                this.SHLab.MouseLeave += this.OnIconMouseLeave;
                this.SHLab.IsVisibleChanged -= HandleSHLabVisibleChanged;
            }
        }

        private BlurryUserControl SHPopUp { get; set; }

        /// <summary>
        /// Creates the title-only panel once and shows it through the shared global tip, then sends
        /// a tracking event.
        /// </summary>
        private void SHLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.SHPopUp is null)
            {
                this.SHPopUp = this.CreatePopUp("BidAskBoard.SHStockExchange");
            }
            ShowPopup(this.SHLab, this.SHPopUp);
            WeldalioBratenor.Current.SendActionNew(25261, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口", "沪市" });
        }

        private void HandleSZLabVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.SZLab.Content = new WeldalioIconConst("DrawingGroup.Shen");
                this.SZLab.MouseEnter += SZLab_MouseEnter;
                this.SZLab.MouseLeave += this.OnIconMouseLeave;
                this.SZLab.IsVisibleChanged -= HandleSZLabVisibleChanged;
            }
        }

        private BlurryUserControl SZPopUp { get; set; }

        /// <summary>
        /// Shenzhen counterpart of SHLab_MouseEnter.
        /// </summary>
        private void SZLab_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.SZPopUp is null)
            {
                this.SZPopUp = this.CreatePopUp("BidAskBoard.SZStockExchange");
            }
            ShowPopup(this.SZLab, this.SZPopUp);
            WeldalioBratenor.Current.SendActionNew(25262, WeldalioBratenor.NoneKey, WeldalioBratenor.MouseHover, new string[] { "个股", "盘口", "深市" });
        }

        /// <summary>
        /// Closes the global tip of the nearest ancestor that implements IGloabalTipInterface. With
        /// no such ancestor, or no tip, nothing happens.
        /// </summary>
        private void OnIconMouseLeave(object sender, MouseEventArgs e)
        {
            var parent = this.get_nearest_parent_with_type<IGloabalTipInterface>();
            var tooltip = parent?.GlobalTip;
            if (tooltip is null) { return; }

            tooltip.IsOpen = false;
        }

        /// <summary>
        /// Builds a bordered blurred panel holding just the title text. The blur source set here is
        /// replaced by ShowPopup with the global tip's background element.
        /// </summary>
        private BlurryUserControl CreatePopUp(string uitext)
        {
            var Blurry = new BlurryUserControl();
            var dock = new DockPanel();
            Blurry.SetBackgroundKey(Theme.SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.F3, OpacityKeys.Opacity7));
            Blurry.BorderThickness = new Thickness(1);
            Blurry.SetBorderBrushKey(BrushKeys.L1);


            dock = new DockPanel()
            {
                LastChildFill = false
            };
            dock.VerticalAlignment = VerticalAlignment.Top;
            var block = new TextBlock()
            {
                Margin = new Thickness(4, 0, 4, 0),
            };
            block.set_ui_text(uitext);
            block.SetFontSizeKey(FontKeys.Smaller);
            dock.AddChild(block, System.Windows.Controls.Dock.Top);

            Blurry.Content = dock;
            Blurry.BlurContainer = Application.Current.MainWindow.Content as UIElement;
            return Blurry;
        }

        /// <summary>
        /// Puts the content into the ancestor's shared GlobalTip and opens it below the target, so
        /// only one such pop-up shows at a time. The offsets are reset because other users of the
        /// tip may leave theirs set. With no tip, nothing is shown.
        /// </summary>
        private void ShowPopup(FrameworkElement target, FrameworkElement popupContent, PlacementMode mode = PlacementMode.Bottom)
        {
            var parent = this.get_nearest_parent_with_type<IGloabalTipInterface>();
            var tooltip = parent?.GlobalTip;
            if (!(tooltip is null))
            {
                tooltip.Content = popupContent;
                tooltip.PlacementTarget = target; // 添加到整体布局里来显示 这样Popup的高斯模糊BG可以模糊整个区域，当做背景，基本适合使用这种方式
                var blurrypop = popupContent as BlurryUserControl;
                if (!(blurrypop is null))
                {
                    // Relies on the tip's parent being a Grid whose first child is the background
                    // layer; that layer becomes the blur source, so the blur covers the whole
                    // layout behind the pop-up.
                    var blurryTarget = (tooltip.Parent as Grid).Children[0]; //背景，最底层
                    blurrypop.BlurContainer = blurryTarget;
                }
                tooltip.Placement = mode;
                tooltip.HorizontalOffset = 0;
                tooltip.VerticalOffset = 0;

                tooltip.IsOpen = true;
            }
        }
    }
}
