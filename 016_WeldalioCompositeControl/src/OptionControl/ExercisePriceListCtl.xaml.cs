/*
 * Keeps the strike-price column beside an option chain as a list of strike keys. An empty-string
 * row marks where the last price falls among the strikes. ProcessExercisePrices builds the list
 * and returns the blank row's index; UpdateLastPrice later moves that row to an index supplied by
 * the caller. Clicking the header flips the sort direction and raises SortOrderTypeChanged, but
 * this control does not reorder the rows itself. Folding hides the list, except on the temporary
 * board type, which stays visible and gets no blank row while folded.
 */
using Weldalio.Core;
using Weldalio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl.OptionControl
{//左侧行权价列表（不含期权盘口头）
    /// <summary>
    /// ExercisePriceListCtl.xaml 的交互逻辑
    /// </summary>
    public partial class ExercisePriceListCtl : UserControl
    {
        #region 构造函数
        public Security FutureSecurity { get; set; }
        public int LeftDays { get; set; }
        public string BtnKey { get; set; }
        public bool IsSerialOption { get; private set; }
        private double _lastPrice { get; set; } = -1;

        private bool _gridHeaderIsHide;

        /// <summary>
        /// The setter uses named XAML elements, so the constructor sets it only after
        /// InitializeComponent. A hidden header gives the detail border a bottom edge of 1.
        /// </summary>
        public bool GridHeaderIsHide
        {
            get { return _gridHeaderIsHide; }
            set
            {
                _gridHeaderIsHide = value;
                if (value)
                {
                    ExerciseBorder.Visibility = System.Windows.Visibility.Collapsed;
                    DetailBorder.BorderThickness = new System.Windows.Thickness(1, 0, 1, 1);
                }
                else
                {
                    ExerciseBorder.Visibility = System.Windows.Visibility.Visible;
                    DetailBorder.BorderThickness = new System.Windows.Thickness(1, 0, 1, 0);
                }
            }
        }


        private bool _sortOrderAscending;

        /// <summary>
        /// The setter only changes the header text to the title plus the up or down marker; the row
        /// order stays as it is.
        /// </summary>
        public bool SortOrderAscending
        {
            get { return _sortOrderAscending; }
            set
            {
                _sortOrderAscending = value;
                if (value)
                {
                    ExercisePriceTb.Text = OptionCommon.ExercisePriceTitle + OptionCommon.UP;
                }
                else
                {
                    ExercisePriceTb.Text = OptionCommon.ExercisePriceTitle + OptionCommon.DOWN;
                }
            }
        }

        public OptionDataBoardType DataBoardType { get; set; }//委托看板数据源类型（标准还是临标）

        public bool IsFold { get; set; }//行权价列表是否折叠

        /// <summary>
        /// False only for a folded temporary board, which then gets no blank row in
        /// ProcessExercisePrices or UpdateLastPrice.
        /// </summary>
        public bool IsNeedAddEmpty => DataBoardType != OptionDataBoardType.Temporary || !IsFold;//委托看板是否需要添加空白符（折叠状态的临标不需要）

        public ObservableCollection<string> ExerciseList { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Index of the blank last-price row in ExerciseList. It is 0 when there is no blank row.
        /// </summary>
        private int _badSecurityIndex = -1;

        public double ItemHeight { get; set; } = OptionChainCtl.RowHeight;
        public ExercisePriceListCtl(Security futureSecurity, string btnKey, bool isSerialOption, int leftDays, bool gridHeadIsHide)
        {
            FutureSecurity = futureSecurity;
            BtnKey = btnKey;
            LeftDays = leftDays;
            IsSerialOption = isSerialOption;
            InitializeComponent();
            DataContext = this;
            GridHeaderIsHide = gridHeadIsHide;
        }

        #endregion

        /// <summary>
        /// Keys that fail to parse with exercisePriceF are dropped. Ascending example with last
        /// price 3.0 and keys parsing to 2.5, 3.0 and 3.5: the blank goes before 3.0, giving key,
        /// blank, key, key, and index 1 is returned. Descending, with keys parsing to 3.5, 3.0 and
        /// 2.5: the blank goes before 2.5, and index 2 is returned.
        /// </summary>
        public int ProcessExercisePrices(IEnumerable<string> expirePriceList, double lastPrice, bool orderAscending,
            string exercisePriceF)
        {
            _lastPrice = lastPrice;
            SortOrderAscending = orderAscending;
            ExerciseList.Clear();
            bool needInsertEmpty = false;
            foreach (var expirePrice in expirePriceList)
            {
                if (OptionCommon.GetExercisePrice(expirePrice, out var priceValue, exercisePriceF))
                {
                    if (!needInsertEmpty && ShouldInsertEmptyRow(lastPrice, priceValue, orderAscending))
                    {
                        needInsertEmpty = true;//只加第一个满足条件的
                        if (IsNeedAddEmpty)
                        {
                            ExerciseList.Add(string.Empty);
                        }
                    }

                    ExerciseList.Add(expirePrice);
                }
            }

            // No strike met the condition, so the last price is past every strike in list order
            // and the blank goes at the end.
            if (!needInsertEmpty && IsNeedAddEmpty) //顶行或者底行
            {
                ExerciseList.Add(string.Empty);
            }

            _badSecurityIndex = ExerciseList.IndexOf(string.Empty);
            // IndexOf returns -1 when no blank was added; this is clamped to 0.
            _badSecurityIndex = (_badSecurityIndex < 0 ? 0 : _badSecurityIndex);
            return _badSecurityIndex;
        }

        /// <summary>
        /// Ascending: the first strike at or above the last price gets the blank row placed before
        /// it. Descending: the first strike strictly below the last price does.
        /// </summary>
        private bool ShouldInsertEmptyRow(double lastPrice, double priceValue, bool orderAscending)
        {
            if (!orderAscending)
            {
                return lastPrice > priceValue;
            }
            return lastPrice <= priceValue;
        }

        /// <summary>
        /// The caller supplies emptyIndex. The old blank is removed first, so emptyIndex counts
        /// positions in the list without it. Example: a, blank, b, c with emptyIndex 2 becomes a,
        /// b, c and then a, b, blank, c.
        /// </summary>
        public void UpdateLastPrice(double lastPrice, int emptyIndex)
        {
            _lastPrice = lastPrice;
            if (ExerciseList == null || ExerciseList.Count == 0)
            {
                return;
            }
            if (_badSecurityIndex != emptyIndex && emptyIndex >= 0 && IsNeedAddEmpty)
            {
                // Removes the old row only if that slot still holds the blank, so a strike is
                // never removed here.
                if (_badSecurityIndex >= 0 && _badSecurityIndex < ExerciseList.Count && ExerciseList[_badSecurityIndex] == string.Empty)
                {
                    ExerciseList.RemoveAt(_badSecurityIndex);
                }

                _badSecurityIndex = emptyIndex;
                // An index at or past the end appends the blank.
                if (_badSecurityIndex < ExerciseList.Count)
                {
                    ExerciseList.Insert(_badSecurityIndex, string.Empty);
                }
                else
                {
                    ExerciseList.Add(string.Empty);
                }
            }
        }

        public event System.Action SortOrderTypeChanged;
        private void ExerciseBorder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SortOrderAscending = !SortOrderAscending;
            SortOrderTypeChanged?.Invoke();
        }

        public void VisibleSecurityGrid()
        { 
            ExerciseItemsCtl.Visibility = System.Windows.Visibility.Visible;
            if (!GridHeaderIsHide)
            {
                ExerciseBorder.Visibility = System.Windows.Visibility.Visible;
            }
            IsFold = false;
        }

        /// <summary>
        /// A temporary board stays visible. VisibleSecurityGrid resets IsFold to false, so IsFold
        /// must be set to true after that call; that makes IsNeedAddEmpty false.
        /// </summary>
        public void CollapsedSecurityGrid()
        {
            if(DataBoardType == OptionDataBoardType.Temporary)
            {
                VisibleSecurityGrid();
            }
            else
            {
                ExerciseItemsCtl.Visibility = System.Windows.Visibility.Collapsed;
                ExerciseBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
            IsFold = true;
        }
    }
}
