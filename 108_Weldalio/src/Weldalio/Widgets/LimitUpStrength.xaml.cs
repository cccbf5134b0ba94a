/*
 * Builds a grid of Limitlabel tiles from a list of label data models and copies model values into
 * those tiles on demand. InitBoard must run once before RefreshData. It creates the rows and
 * columns, keys each tile by its BoardTitle in BoardConfigs, places the tiles row by row, and sets
 * each tile's title and background key. Callers then change the LimitlabelDataModel objects held
 * in BoardConfigs and call RefreshData. That copies today's value, its colour and yesterday's
 * value into the tiles on the UI thread.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class LimitUpStrength : UserControl
    {
        /// <summary>
        /// Holds the layout until InitBoard sets it as Content. Its right and bottom margin of 8
        /// pairs with each tile's left and top margin of 8, so the gaps between tiles come out
        /// even.
        /// </summary>
        private Grid _mainGrid;
        /// <summary>
        /// Keyed by BoardTitle, and each entry pairs a tile with the model it shows. Other classes
        /// look tiles up here by that title string.
        /// </summary>
        public Dictionary<string, LimitUpStrengthModel> BoardConfigs;
        public LimitUpStrength()
        {
            BoardConfigs = new Dictionary<string, LimitUpStrengthModel>();
            Grid grid = new Grid();
            grid.Margin = new Thickness(0, 0, 8, 8);
            _mainGrid = grid;
        }

        public void InitBoard(List<LimitlabelDataModel> dataConfigs, int rowNum, int colNum)
        {
            for (int i = 0; i < rowNum; i++)
            {
                RowDefinition row = new RowDefinition();
                _mainGrid.RowDefinitions.Add(row);
            }

            for (int i = 0; i < colNum; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                _mainGrid.ColumnDefinitions.Add(col);
            }

            foreach (var data in dataConfigs)
            {
                // Dictionary.Add throws ArgumentException if two entries share a BoardTitle, so
                // titles must be unique.
                BoardConfigs.Add(data.BoardTitle, new LimitUpStrengthModel()
                {
                    BoardControl = new Limitlabel()
                    {
                        Margin = new Thickness(8, 8, 0, 0)
                    },
                    BoardData = data
                });
            }

            // Fills the grid row by row: with 2 rows and 3 columns, entries 0 to 2 go to row 0 and
            // entries 3 to 5 to row 1. rowNum times colNum must not exceed dataConfigs.Count, or
            // dataConfigs[index] throws. Extra entries still get a tile in BoardConfigs but no
            // place in the grid.
            int index = 0;
            for (int i = 0; i < rowNum; i++)
            {
                for (int j = 0; j < colNum; j++)
                {
                    Grid.SetRow(BoardConfigs[dataConfigs[index].BoardTitle].BoardControl, i);
                    Grid.SetColumn(BoardConfigs[dataConfigs[index].BoardTitle].BoardControl, j);
                    _mainGrid.Children.Add(BoardConfigs[dataConfigs[index].BoardTitle].BoardControl);
                    index++;
                }
            }

            foreach (var info in BoardConfigs)
            {
                info.Value.BoardControl.BoardTitle = info.Value.BoardData.BoardTitle;
                info.Value.BoardControl.BoardBrushKey = info.Value.BoardData.BoardTitleColor;
            }

            Content = _mainGrid;
        }

        public void RefreshData()
        {
            // Invoke runs the copy on the UI thread and waits for it, so callers may reach this
            // after an await on another thread.
            Dispatcher.Invoke(() =>
            {
                foreach (var info in BoardConfigs)
                {
                    info.Value.BoardControl.TodayDataColor = info.Value.BoardData.CurrentDataColor;
                    info.Value.BoardControl.TodayData = info.Value.BoardData.CurrentData;
                    info.Value.BoardControl.YesterdayData = info.Value.BoardData.YesterdayData;
                }
            });
        }
    }

    /// <summary>
    /// 标签数据类
    /// </summary>
    public class LimitlabelDataModel
    {
        public LimitlabelDataModel()
        {
            _currentData = "--";
            CurrentDataColor = Weldalio.UI.BrushKeys.C3;
            YesterdayData = "--";
        }
        public string DataColor;//自定义涨跌色
        string NoDataColor = Weldalio.UI.BrushKeys.C3;//无数据色
        private string _currentData;
        public string CurrentData
        {
            get
            {
                return _currentData;
            }
            set
            {
                _currentData = value;
                // Choosing the colour here means that writing "--" always switches to the no-data
                // key. Any other value uses DataColor, which must be set before CurrentData is
                // first written.
                CurrentDataColor = CurrentData == "--" ? NoDataColor : DataColor;
            }
        }
        public string CurrentDataColor;

        public string BoardTitleColor;
        public string BoardTitle;
        public string YesterdayData;
    }

    public class LimitUpStrengthModel
    {
        public Limitlabel BoardControl;
        public LimitlabelDataModel BoardData;
    }
}
