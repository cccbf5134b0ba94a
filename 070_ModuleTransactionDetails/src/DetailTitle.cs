/*
 * Builds the header strip of the tick-detail panel: a start/pause toggle image, a caption, a
 * button that opens the large-order analysis in a separate window, and, for super users, an
 * order-entry button. Clicking the analysis button chooses between two analysis controls according
 * to the super-user check. It gives the chosen control the current security and parent module,
 * then reuses one window for as long as that window still has content. Assigning _security
 * decides, from IsFuture and the security's market, whether the analysis button is visible. reset
 * returns the toggle to its initial look.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Module.TransactionDetails.Tools;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Weldalio.UI.Controls;
using Theme = Weldalio.UI.Theme;
using Weldalio.DataModel.Business;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;
using WeiTuoTools = Weldalio.Widgets.WeiTuoTools;
using BigTradeAnlysis3 = Module.TransactionDetails.NewBigTradeAnlysis3; // the super users' analysis: 070's NewBigTradeAnlysis3 holds its members

namespace Module.TransactionDetails
{
     class DetailTitle : UserControl
    {
        /// <summary>
        /// Used only on the super-user path. It is created on the first click and then reused, with
        /// its security and parent module refreshed on every click.
        /// </summary>
        public BigTradeAnlysis3 big_trade_analysis_tools;

         /// <summary>
         /// The non-super-user counterpart of the field above, created and refreshed the same way.
         /// </summary>
         public NewBigTradeAnlysis new_big_trade_analysis_tools;
        /// <summary>
        /// Null until the first click. It stays in use while its Content is set; the Unloaded
        /// handler clears that Content, so the next click builds a new window.
        /// </summary>
        private WeldalioWindow module_window = null;

        /// <summary>
        /// Its visibility is controlled only by the _security setter.
        /// </summary>
        private IconButton btn_all;
        public Security security;
        public ViewableModule _ParentModule;

        private List<Field> request_fileds = new List<Field>{ QuoteField.trade_time, QuoteField.latest, QuoteField.volclass,
            QuoteField.transaction_volume};

        public Label button = new Label()
        {
            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment= VerticalAlignment.Center
        };
        /// <summary>
        /// The toggle handler compares Source against these two instances by reference, so they
        /// must be the same objects that are assigned to _StateImage.
        /// </summary>
        DrawingImage stop = Theme.MakeDrawingImageFromDrawing("DrawingGroup.Stop");
        DrawingImage start = Theme.MakeDrawingImageFromDrawing("DrawingGroup.Start");
        Label tip = new Label()
        {
            Content="逐笔成交明细"
        };
        Image _StateImage = new Image()
        {
            Width = 16,
            Height = 16
        };

        public DetailTitle()
        {
            var all_panle = new DockPanel()
            {
                LastChildFill = false,    
            };

            // Each mouse press alternates the image between stop with tooltip 暂停 (pause) and start
            // with tooltip 启动 (start).
            button.MouseDown += delegate (object sender, MouseButtonEventArgs e)
             {
                 if (_StateImage.Source == stop)
                 {
                     _StateImage.Source = start;
                     _StateImage.ToolTip = "启动";
                 }
                 else
                 {
                     _StateImage.Source = stop;
                     _StateImage.ToolTip = "暂停";                
                 }
             };
            // Starts in the stop/暂停 state, which is the same state reset restores.
            _StateImage.Source = stop;
            _StateImage.ToolTip = "暂停";

            button.SetResourceReference(BackgroundProperty, "Brush.Transparent");
            button.Content = _StateImage;
            button.BorderThickness = new Thickness(0);

            // With LastChildFill false, no child stretches. Right-docked children stack inward
            // from the right edge in the order they are added: the toggle button, then the
            // analysis button, then the order button for super users.
            all_panle.Children.Add(button);
            all_panle.Children.Add(tip);
			Weldalio.Sdk.UiTextExtension.set_ui_text(tip, "TransactionDetails.TransactionDetails");

            DockPanel.SetDock(tip, Dock.Left);
            DockPanel.SetDock(button, Dock.Right);
            

            //超级资金
            
            var _img = new WeldalioIconConst("DrawingGroup.L2.Big")
            {
                Width=16,
                Height=12
            };
            
            btn_all = new IconButton(_img, "", "超级资金")
            {
                Margin = new Thickness(0,0 , 4, 0)
            };
            
            // Added after the toggle button, so it sits immediately to the toggle's left. The
            // 4-pixel right margin spaces the two apart.
            DockPanel.SetDock(btn_all, Dock.Right);
            all_panle.Children.Add(btn_all);

            //打开超级资金
            btn_all.Click += delegate (object sender, RoutedEventArgs e)
            {

                //设置大单模块超级资金的证券
                if (RuntimeMonitor.Current.IsSuperUsers() )
                {
                    
                    // The super-user check runs on every click, so the control chosen follows the
                    // user state at click time. Each path creates its control only once.
                    if (big_trade_analysis_tools == null)
                    {
                        big_trade_analysis_tools = new BigTradeAnlysis3();
                    }
                    big_trade_analysis_tools.security = this._security;
                    big_trade_analysis_tools._ParentModule = this._ParentModule;
                }
                else
                {
                    
                    if (new_big_trade_analysis_tools == null)
                    {
                        new_big_trade_analysis_tools = new NewBigTradeAnlysis();
                    }
                    new_big_trade_analysis_tools.security = this._security;
                    new_big_trade_analysis_tools._ParentModule = this._ParentModule;
                }
                // A window is built only when none exists yet or when Unloaded has cleared its
                // content. Otherwise the else branch brings back the existing window.
                if (module_window == null || module_window.Content == null)
                {
                    module_window = new WeldalioWindow(true, true);
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        big_trade_analysis_tools.parent_window = module_window;
                        module_window.Content = big_trade_analysis_tools;
                    }
                    else
                    {
                        new_big_trade_analysis_tools.parent_window = module_window;
                        module_window.Content = new_big_trade_analysis_tools;
                    }
                    
                    // The window starts at 847 by 530. It is narrowed to 567 unless the stored
                    // layout setting for the collapse button reads exactly "true".
                    module_window.Width = 847;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    module_window.Focus();
                    module_window.Height = 530;

                    if(personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") != "true")
                    {
                        module_window.Width = 567;
                    }  

                    // Pushes any size below 600 wide or 560 high back up to that minimum. For
                    // example, dragging to 500 by 700 resets the width to 600 and leaves the
                    // height unchanged.
                    module_window.SizeChanged += delegate (object s, SizeChangedEventArgs args)
                    {
                        if (args.NewSize.Width < 600)
                        {
                            module_window.Width = 600;
                        }
                        if (args.NewSize.Height < 560)
                        {
                            module_window.Height = 560;
                        }
                    };
                    // Setting the main window as owner keeps this window above the main window and
                    // closes it when the main window closes.
                    module_window.Owner = Application.Current.MainWindow;
                    module_window.EnableEscapeQuit();
                    // The title text, caption margin and hidden maximize button are applied each
                    // time the window loads.
                    module_window.Loaded += delegate (object s, RoutedEventArgs args)
                    {
                        module_window.Title = "远航超级资金";
                        module_window.SetTitleContent("远航超级资金");
                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    };
                    // Clearing Content here is what the check above relies on to build a fresh
                    // window next time. It also detaches the analysis control so that control can
                    // become the content of the new window.
                    module_window.Unloaded += delegate (object s, RoutedEventArgs args)
                    {

                        module_window.Content = null;
                    };
                    module_window.Show();


                }
                else
                {
                    // Minimizing and then restoring returns an existing window to normal state
                    // even if the user had minimized it, before Show is called.
                    module_window.WindowState = WindowState.Minimized;
                    module_window.WindowState = WindowState.Normal;
                    module_window.Show();
                }
                // Sent on every click, whether a window was created or reused.
                Bratenor.Current.SendAction("", "", "超级资金.open", Bratenor.input_mode_type.right_tool_bar, "");

            };
            

            this.Padding = new Thickness(4, 2, 4, 2);
            this.SetBorderBrushKey("Brush.GridLine");
            this.Content = all_panle;
            //超级用户增加委托按钮
            if (RuntimeMonitor.Current.IsSuperUsers() )
            {
                Button orderButton = new Button()
                {
                    Content="委托"
                };
                
                DockPanel.SetDock(orderButton, Dock.Right);
                all_panle.Children.Add(orderButton);

                orderButton.Click += delegate(object sender, RoutedEventArgs e)
                {
                    // Every click opens a new, separate order window 910 wide. No field keeps a
                    // reference to these windows.
                    WeldalioWindow orderWindow = new WeldalioWindow(true, false);
                    WeiTuoTools controls = new WeiTuoTools();
                    orderWindow.Content = controls;
                    orderWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    orderWindow.Focus();
                    orderWindow.Width = 910;
                    orderWindow.Show(); //显示窗体   
                };

            }
        }

        /// <summary>
        /// Set by the futures product's transaction details (108's widget): a futures security gets no
        /// super-funds button, as bonds, funds and B shares get none.
        /// </summary>
        public bool IsFuture { get; set; }

        /// <summary>
        /// The value must not be null, because its Market is read. The analysis button is hidden
        /// for futures and for bond, fund and B-share markets, and shown for everything else.
        /// IsFuture must be set before the security is assigned, because visibility is decided only
        /// in this setter.
        /// </summary>
        public Security _security
        {
            get
            {
                return this.security;
            }
            set
            {
                this.security = value;
                 
                if ((IsFuture || value.Market.IsOneofBonds() || value.Market.IsOneOfFund() || value.Market.IsOneOfStockB()) )
                {
                    this.btn_all.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.btn_all.Visibility = Visibility.Visible;
                }
                
            }
        }

        /// <summary>
        /// Wraps the image in a border with rounded corners, puts a 12-pixel-high caption 5 pixels
        /// to its right in a horizontal StackPanel, and places that panel in a filling DockPanel.
        /// </summary>
        private DockPanel make_StackPanel_item(string header, FrameworkElement image)
        {
            var all_panel = new DockPanel()
            {
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = true                 
            };

            var panel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0)
            };

            var border_pic = new Border()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0)
            };
            border_pic.CornerRadius = new CornerRadius(5);
            border_pic.Child = image;

            var label = new Label()
            {
                Content = new TextBlock()
                {
                    Text=header,
                    VerticalAlignment = VerticalAlignment.Center,
                    Padding = new Thickness(0)
                },
                Padding = new Thickness(0),
                Margin = new Thickness(5, 0, 0, 0), 
                Height=12,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center                         
            };

            panel.Children.Add(border_pic);
            panel.Children.Add(label);

            all_panel.Children.Add(panel);

            return all_panel;
        }


        /// <summary>
        /// 重置开始暂停状态
        /// </summary>
        public void reset()
        {
            _StateImage.Source = stop;
            _StateImage.ToolTip = "暂停";
        }
    }

}
