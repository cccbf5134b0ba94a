/*
 * Shows a grid of Limitlabel cards, one per data model, and copies model values into the cards on
 * request. InitBoard builds a card for each LimitlabelDataModel and stores the card and the model
 * together in BoardConfigs, keyed by BoardTitle. Callers update the models. RefreshData then
 * copies the current color, current data and yesterday data into each card on the UI thread.
 */
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Weldalio.Plugins
{
    class LimitUpStrength : UserControl
    {
        /// <summary>
        /// Keyed by board title; entries are never removed, so they build up across InitBoard
        /// calls.
        /// </summary>
        public Dictionary<string, LimitUpStrengthModel> BoardConfigs;

        private WeldalioScrollViewer _weldalioMainScorllViewer;


        public LimitUpStrength()
        {
            BoardConfigs = new Dictionary<string, LimitUpStrengthModel>();
            // The scroll viewer is created once and reused; InitBoard replaces only its content.
            _weldalioMainScorllViewer = new WeldalioScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                UseLayoutRounding = true
            };
        }

        public void InitBoard(List<LimitlabelDataModel> dataConfigs)
        {
            WrapPanel weldalioMainPanel = new WrapPanel()
            {
                Orientation = Orientation.Horizontal,
                ItemWidth = 130
            };
            // Cards wrap horizontally at 130 units each, so a 405-unit-wide plugin fits three per
            // row.
            foreach (var dataConfig in dataConfigs)
            {
                var boardData = new LimitUpStrengthModel
                {
                    BoardControl = new Limitlabel
                    {
                        Margin = new System.Windows.Thickness(8, 8, 0, 0),
                    },
                    BoardData = dataConfig,
                };
                // Dictionary.Add throws when a title is already present, whether repeated in this
                // list or left from an earlier call.
                BoardConfigs.Add(dataConfig.BoardTitle, boardData);
                weldalioMainPanel.Children.Add(boardData.BoardControl);

                // Title and title color are set once here; RefreshData does not update them.
                boardData.BoardControl.BoardTitle = dataConfig.BoardTitle;
                boardData.BoardControl.BoardBrushKey = dataConfig.BoardTitleColor;

            }
            _weldalioMainScorllViewer.Content = weldalioMainPanel;
            this.Content = _weldalioMainScorllViewer;
        }

        public void RefreshData()
        {
            // Dispatcher.Invoke runs the copy on the UI thread and blocks the caller until it is
            // done, so RefreshData can be called from a data thread.
            this.Dispatcher.Invoke(() =>
            {
                foreach (var item in BoardConfigs)
                {
                    // The color is copied before the text, taking the color the model chose when
                    // CurrentData was last set.
                    item.Value.BoardControl.TodayDataColor = item.Value.BoardData.CurrentDataColor;
                    item.Value.BoardControl.TodayData = item.Value.BoardData.CurrentData;
                    item.Value.BoardControl.YesterdayData = item.Value.BoardData.YesterdayData;
                }
            });
        }
    }
}
