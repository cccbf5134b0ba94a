/*
 * Builds a trade confirmation panel with label/value rows for account, security, price, bid count
 * and reference money, a wrapped tip, and a confirm button beside a cancel button that close the
 * hosting window with DialogResult true or false. The constructor sets TradeType first, which
 * creates TradeBtn and the tip text before InitializeConfirmBtns uses the button. Later, setting
 * TradeType or IsSHSZSecurity swaps a fresh sell or buy button into the old one's place. Setting
 * IsBJASecurity to true writes its own tip and adds a declaration row to the shared grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.UI.Controls;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class TradeConfirmControl : Border
    {
        private TradeDirection tradeType;
        /// <summary>
        /// Setting it rebuilds the confirm button and tip for the new direction; any value other
        /// than Sale takes the buy branch.
        /// </summary>
        public TradeDirection TradeType
        {
            get => tradeType;
            set
            {
                tradeType = value;
                UpdateTradeBtnAndConfirmTip();
            }
        }

        /// <summary>
        /// Sets the BJA tip and declaration limit text for the current direction and ensures row 13
        /// is shown. It does nothing while IsBJASecurity is false, and only the IsBJASecurity
        /// setter calls it, so a later TradeType change does not rerun it.
        /// </summary>
        private void UpdateTradeBJAConfirmTip()
        {
            if (tradeType == TradeDirection.Sale)
            {
                if (IsBJASecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.BJASaleTips");
                    AddDeclarationTypeRow();
                    DeclarationTypeValue.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.DeclarationSaleLimit");
                }
            }
            else
            {
                if (IsBJASecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.BJABuyTips");
                    AddDeclarationTypeRow();
                    DeclarationTypeValue.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.DeclarationBuyLimit");
                }
            }
        }

        /// <summary>
        /// Places the declaration type label and value in row 13, once; later calls find the
        /// value already placed and leave the row as it is.
        /// </summary>
        private void AddDeclarationTypeRow()
        {
            if (DeclarationTypeValue.Parent == null)
            {
                Label scptRemind = new Label();
                UiTextExtension.set_ui_text(scptRemind, "Product.VeldaFen.DeclarationType");
                grid.AddElement(scptRemind, 1, 13, 1, 1);
                grid.AddElement(DeclarationTypeValue, 2, 13, 1, 1);
            }
        }

        /// <summary>
        /// Picks the button class and text by direction, then the tip. SHSZ takes precedence, a
        /// security with neither flag gets the generic ConfirmTips, and a BJA security that is not
        /// SHSZ keeps whatever tip UpdateTradeBJAConfirmTip last set.
        /// </summary>
        private void UpdateTradeBtnAndConfirmTip()
        {

            if (tradeType == TradeDirection.Sale)
            {
                // ReplaceTradeBtn must run before set_ui_text because it reassigns TradeBtn, and
                // the text belongs on the new button.
                ReplaceTradeBtn(new OkSellButton());
                UiTextExtension.set_ui_text(TradeBtn, "Product.VeldaFen.ConfirmSale");
                if (IsSHSZSecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.SHSZSaleTips");
                }
                else if (!IsBJASecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.ConfirmTips");
                }
            }
            else
            {
                ReplaceTradeBtn(new OkBuyButton());
                UiTextExtension.set_ui_text(TradeBtn, "Product.VeldaFen.ConfirmBuy");
                if (IsSHSZSecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.SHSZBuyTips");
                }
                else if (!IsBJASecurity)
                {
                    ConfirmTip.Text = Helpers.TryFindAppStringResource("Product.VeldaFen.ConfirmTips");
                }
            }
        }

        /// <summary>
        /// On the first call, from the constructor, TradeBtn is null, so the new button is only
        /// stored and InitializeConfirmBtns later places it and wires its click. Later calls find
        /// the old button in its DockPanel and insert the new one at the same child index, copying
        /// margin, minimum width and dock side, so it stays left of Cancel with the same gap.
        /// </summary>
        private void ReplaceTradeBtn(Button newBtn)
        {
            var oldBtn = TradeBtn;
            TradeBtn = newBtn;
            if (oldBtn?.Parent is Panel parent)
            {
                int index = parent.Children.IndexOf(oldBtn);
                parent.Children.Remove(oldBtn);
                newBtn.Margin = oldBtn.Margin;
                newBtn.MinWidth = oldBtn.MinWidth;
                // A handler on the old instance does not carry over, so the confirm action is
                // attached again to each replacement.
                newBtn.Click += (s, e) =>
                {
                    Window.GetWindow(s as DependencyObject).DialogResult = true;
                };
                DockPanel.SetDock(newBtn, DockPanel.GetDock(oldBtn));
                parent.Children.Insert(index, newBtn);
            }
        }

        private bool isSHSZSecurity;
        public bool IsSHSZSecurity
        {
            get => isSHSZSecurity;
            set
            {
                isSHSZSecurity = value;
                // Every assignment, even of an unchanged value, creates and swaps in a new button.
                UpdateTradeBtnAndConfirmTip();
            }
        }



        private bool isBJASecurity;
        public bool IsBJASecurity
        {
            get => isBJASecurity;
            set
            {
                isBJASecurity = value;
                // Setting false changes neither the tip nor the declaration row; only true runs
                // UpdateTradeBJAConfirmTip.
                if (isBJASecurity)
                {
                    UpdateTradeBJAConfirmTip();
                }
            }
        }

        /// <summary>
        /// The value TextBlocks are public for the caller to fill; each shows its initial Text
        /// until then and sits in column 2, indented 8 pixels from its label.
        /// </summary>
        public TextBlock Account = new TextBlock()
        {
            Text = "XXXXXXXXXXX",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        public TextBlock SecurityName = new TextBlock()
        {
            Text = "示例股票",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        public TextBlock SecurityCode = new TextBlock()
        {
            Text = "300033",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        public TextBlock Price = new TextBlock()
        {
            Text = "156.66",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        public TextBlock BidCount = new TextBlock()
        {
            Text = "9999999",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        public TextBlock ReferenceMoney = new TextBlock()
        {
            Text = "9999999",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };

        /// <summary>
        /// Not placed in the grid at construction; AddDeclarationTypeRow places it, and its Parent
        /// tells whether that has happened.
        /// </summary>
        public TextBlock DeclarationTypeValue
        {
            get;
            set;
        } = new TextBlock()
        {
            Text = "",
            Margin = new Thickness(8, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left
        };

        /// <summary>
        /// The constructor's TradeType assignment overwrites this initial text with the ConfirmTips
        /// resource, since both security flags are still false then. MaxWidth 300 makes long tips
        /// wrap rather than widen the panel.
        /// </summary>
        private TextBlock ConfirmTip = new TextBlock()
        {
            Text = "是否确定提交以上委托?",
            MaxWidth = 300,
            TextWrapping = TextWrapping.Wrap
        };

        private Button TradeBtn;

        const int Length_4 = 4;
        const int Length_8 = 8;
        const int Length_12 = 12;
        const int Length_24 = 24;

        private readonly Grid grid = new Grid();
        public TradeConfirmControl(TradeDirection tradeDirection)
        {
            // Must come first because it creates TradeBtn, which InitializeConfirmBtns
            // dereferences below. Field initializers have already built ConfirmTip and grid, so
            // the setter can write to them.
            TradeType = tradeDirection;
            Margin = new Thickness(Length_24, 0, Length_24, 0);

            var infoTable = new Border();
            BorderExtension.SetBackgroundKey(infoTable, "Brush.F1");
            infoTable.Margin = new Thickness(0, Length_12, 0, 0);
            infoTable.Child = InitializeDataDisplayConrtols();

            // LastChildFill false keeps the last child from stretching over leftover space; both
            // children dock to the top, so the info table sits above the buttons.
            var panel = new DockPanel()
            {
                Margin = new Thickness(0, 0, 0, Length_12),
                LastChildFill = false
            };

            panel.AddChild(infoTable, Dock.Top);
            panel.AddChild(InitializeConfirmBtns(), Dock.Top);

            Child = panel;
        }


        /// <summary>
        /// WPF closes a window opened with ShowDialog when DialogResult is set, and throws if the
        /// window was not shown modally.
        /// </summary>
        private UIElement InitializeConfirmBtns()
        {
            TradeBtn.Margin = new Thickness(0, 0, Length_24, 0);
            TradeBtn.Click += (s, e) =>
            {
                Window.GetWindow(s as DependencyObject).DialogResult = true;
            };
            TradeBtn.MinWidth = 80;

            var cancel = new Button { MinWidth = 80 };
            UiTextExtension.set_ui_text(cancel, "Common.Cancel");
            cancel.Click += (s, e) =>
            {
                Window.GetWindow(s as DependencyObject).DialogResult = false;
            };

            var panel = new DockPanel
            {
                LastChildFill = false,
                Margin = new Thickness(0, Length_12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // With both docked right, the first added is rightmost, so Cancel is on the right and
            // TradeBtn to its left, separated by TradeBtn's 24-pixel right margin.
            panel.AddChild(cancel, Dock.Right);
            panel.AddChild(TradeBtn, Dock.Right);
            return panel;
        }

        private UIElement InitializeDataDisplayConrtols()
        {
            // Seventeen rows alternate 8-pixel spacers at even indexes with auto-height content
            // rows at odd indexes: 1 to 11 for the six fields, 13 for the declaration type and 15
            // for the tip. Row 13 stays empty until AddDeclarationTypeRow runs, so its height is
            // zero and the tip sits 16 pixels, two spacers, below reference money.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Length_8, GridUnitType.Pixel) });

            // An 8-pixel margin, auto-width labels in column 1, values in column 2 taking the
            // remaining width, and another 8-pixel margin.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Length_8, GridUnitType.Pixel) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Length_8, GridUnitType.Pixel) });

            var accountTip = new Label() { HorizontalAlignment = HorizontalAlignment.Left };
            var securityNameTip = new Label();
            var securityCodeTip = new Label();
            var priceTip = new Label();
            var bidCountTip = new Label();
            var referenceMoneyTip = new Label();
            UiTextExtension.set_ui_text(accountTip, "Product.VeldaFen.AccountTip");
            UiTextExtension.set_ui_text(securityNameTip, "Product.VeldaFen.SecurityNameTip");
            UiTextExtension.set_ui_text(securityCodeTip, "Product.VeldaFen.SecurityCodeTip");
            UiTextExtension.set_ui_text(priceTip, "Product.VeldaFen.PriceTip");
            UiTextExtension.set_ui_text(bidCountTip, "Product.VeldaFen.BidCountTip");
            UiTextExtension.set_ui_text(referenceMoneyTip, "Product.VeldaFen.ReferenceMoneyTip");

            // The second argument reaches 15 while the grid has only four columns, so it is the
            // row: each label goes in column 1 and its value in column 2 of the same odd row.
            grid.AddElement(accountTip, 1, 1, 1, 1);
            grid.AddElement(Account, 2, 1, 1, 1);
            grid.AddElement(securityNameTip, 1, 3, 1, 1);
            grid.AddElement(SecurityName, 2, 3, 1, 1);
            grid.AddElement(securityCodeTip, 1, 5, 1, 1);
            grid.AddElement(SecurityCode, 2, 5, 1, 1);
            grid.AddElement(priceTip, 1, 7, 1, 1);
            grid.AddElement(Price, 2, 7, 1, 1);
            grid.AddElement(bidCountTip, 1, 9, 1, 1);
            grid.AddElement(BidCount, 2, 9, 1, 1);
            grid.AddElement(referenceMoneyTip, 1, 11, 1, 1);
            grid.AddElement(ReferenceMoney, 2, 11, 1, 1);

            // The span of 2 lets the tip run across both the label and value columns.
            grid.AddElement(ConfirmTip, 1, 15, 2, 1);


            return grid;
        }
    }

}
