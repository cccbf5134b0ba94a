/*
 * Builds one row of the stock-warning message list in code: five fixed-width text columns followed
 * by a delete label, all filled from a WarnMessage and drawn bold or normal by its IsBold flag.
 * The delete label removes the message from WarnController's shared result list, lowers
 * ResultCount for bold messages and may raise WarnTriggered. A double-click on the row opens the
 * quotation page for the message's market and code.
 */
using ImageType = Weldalio.Context.Misc.ImageType;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk.StockWarn
{
    internal class WarnMsgItem : UserControl
    {
        /// <summary>
        /// All six blocks start bold through their initializers. These run before the constructor
        /// body, so the blocks already exist when the constructor restyles them.
        /// </summary>
        private readonly TextBlock _nameBlock = new TextBlock()
        {
            Width = 140,
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly TextBlock _styleBlock = new TextBlock()
        {
            Width = 70,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly TextBlock _conmentBlock = new TextBlock()
        {
            Width = 160,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly TextBlock _priceBlock = new TextBlock()
        {
            Width = 70,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly TextBlock _timeBlock = new TextBlock()
        {
            Width = 130,
            TextAlignment = TextAlignment.Right,
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly TextBlock _deleteBlock = new TextBlock()
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontWeight = FontWeights.Bold,
            VerticalAlignment = System.Windows.VerticalAlignment.Center
        };
        private readonly WarnMessage _itemData;

        internal WarnMsgItem(WarnMessage msgData)
        {
            _itemData = msgData;
            // SetFontWeightNormal also turns five columns gray. SetFontWeightBold only resets
            // weights and leaves the inherited foreground.
            if (_itemData.IsBold)
                this.SetFontWeightBold();
            else
                this.SetFontWeightNormal();
            this.Height = 26.0;
            this.BorderThickness = ThickNessHelper.zero;
            this.BorderBrush = System.Windows.Media.Brushes.SeaGreen;
            this.Padding = ThickNessHelper.zero;
            // With LastChildFill true, the last child added (the delete label) fills the remaining
            // width and its Right dock is ignored. The fixed columns take 140 + (10+70) + (10+160)
            // + (10+70) + (10+130) = 610 units from the left.
            DockPanel dockPanel = new DockPanel() { LastChildFill = true };
            this.Content = dockPanel;
            DockPanel.SetDock(_nameBlock, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(_styleBlock, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(_conmentBlock, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(_priceBlock, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(this._timeBlock, System.Windows.Controls.Dock.Left);
            DockPanel.SetDock(_deleteBlock, System.Windows.Controls.Dock.Right);
            // DockPanel lays out docked children in the order they are added, so this sequence is
            // the left-to-right column order.
            dockPanel.Children.Add(_nameBlock);
            dockPanel.Children.Add(_styleBlock);
            dockPanel.Children.Add(_conmentBlock);
            dockPanel.Children.Add(_priceBlock);
            dockPanel.Children.Add(_timeBlock);
            dockPanel.Children.Add(_deleteBlock);

            _nameBlock.Text = _itemData.ReusltName;
            _styleBlock.Text = _itemData.ResultType;
            _conmentBlock.Text = _itemData.Comment;
            _priceBlock.Text = msgData.ResultValue;

            // Only the calendar date is compared. A message from 00:05 today gets the today prefix
            // with the culture's short time, while one from late yesterday shows the culture's
            // short date and time.
            if (msgData.Time.Date == DateTime.Now.Date)
                _timeBlock.Text = "今天 " + msgData.Time.ToString("t");
            else
                _timeBlock.Text = msgData.Time.ToString("g");

            _deleteBlock.Text = "删除";
            // SetFontWeightNormal never grays the delete label, so its colour comes from this
            // brush key in both states.
            _deleteBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            _deleteBlock.PreviewMouseLeftButtonDown += (sender, e) => Remove();
            _deleteBlock.MouseEnter += (sender, e) => _deleteBlock.Cursor = System.Windows.Input.Cursors.Hand;
            _deleteBlock.MouseLeave += (sender, e) => _deleteBlock.Cursor = System.Windows.Input.Cursors.Arrow;
            this.PreviewMouseDoubleClick += (sender, e) =>
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.d_click);

                // The Security is built from the message's market and code rather than WarnData,
                // so navigation works even when WarnData is null.
                WarnController.GoToQuotationPage(new Weldalio.Core.Security(_itemData.Stockmarket, _itemData.StockCode));
                // Marking the event handled stops further routing of this double-click, including
                // the bubbling MouseDoubleClick.
                e.Handled = true;
            };
        }

        private void Remove(bool triggerNow = true)
        {
            // An empty controller list ends Remove before the count or the list is touched.
            if (WarnController.Instance.WarnResultDataList.Count <= 0)
                return;
            // Only bold messages lower ResultCount when removed, matching the IsBold check used
            // for styling.
            if (_itemData.IsBold)
                --WarnController.Instance.ResultCount;
            WarnController.Instance.WarnResultDataList.Remove(_itemData);
            // The callback runs only when a WarnTriggered handler is set, the message carries
            // WarnData and triggerNow is true. The delete handler passes no argument, so
            // triggerNow keeps its default of true.
            if (WarnController.Instance.WarnTriggered == null)
                return;
            if (_itemData.WarnData == null || !triggerNow)
                return;
            WarnController.Instance.WarnTriggered(new AlertEventArgs(_itemData.WarnData.Security, ImageType.Able));
        }

        private void SetFontWeightNormal()
        {
            _nameBlock.FontWeight = FontWeights.Normal;
            _styleBlock.FontWeight = FontWeights.Normal;
            _conmentBlock.FontWeight = FontWeights.Normal;
            _priceBlock.FontWeight = FontWeights.Normal;
            _timeBlock.FontWeight = FontWeights.Normal;
            _deleteBlock.FontWeight = FontWeights.Normal;
            _nameBlock.Foreground = System.Windows.Media.Brushes.Gray;
            _styleBlock.Foreground = System.Windows.Media.Brushes.Gray;
            _conmentBlock.Foreground = System.Windows.Media.Brushes.Gray;
            _priceBlock.Foreground = System.Windows.Media.Brushes.Gray;
            _timeBlock.Foreground = System.Windows.Media.Brushes.Gray;
        }

        private void SetFontWeightBold()
        {
            _nameBlock.FontWeight = FontWeights.Bold;
            _styleBlock.FontWeight = FontWeights.Bold;
            _conmentBlock.FontWeight = FontWeights.Bold;
            _nameBlock.FontWeight = FontWeights.Bold;
            _priceBlock.FontWeight = FontWeights.Bold;
            _timeBlock.FontWeight = FontWeights.Bold;
            _deleteBlock.FontWeight = FontWeights.Bold;
        }
    }
}
