/*
 * Models one board's values and the color to show each in, and pairs that model with its
 * Limitlabel card. Setting CurrentData also picks CurrentDataColor, using the "--" placeholder to
 * choose the no-data color.
 */
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    public class LimitlabelDataModel
    {
        /// <summary>
        /// The brush key shown while the current value is the "--" placeholder.
        /// </summary>
        private string NoDataColor = "Brush.C3";
        /// <summary>
        /// 数据颜色
        /// </summary>
        public string DataColor;


        private string _currentData;
        /// <summary>
        /// 当前显示数据
        /// </summary>
        public string CurrentData
        {
            get { return _currentData; }
            set
            {
                _currentData = value;
                // With DataColor "Brush.R2", setting "12.5" gives "Brush.R2" and setting "--"
                // gives "Brush.C3".
                if (CurrentData == "--")
                {
                    CurrentDataColor = NoDataColor;
                    return;
                }
                CurrentDataColor = DataColor;
            }
        }

        /// <summary>
        /// 当前数据显示颜色
        /// </summary>
        public string CurrentDataColor;

        /// <summary>
        /// 指数数据颜色
        /// </summary>
        public string BoardTitleColor;

        /// <summary>
        /// 指数数据显示
        /// </summary>
        public string BoardTitle;

        /// <summary>
        /// 昨日显示数据
        /// </summary>
        public string YesterdayData;

        public LimitlabelDataModel()
        {
            // The field is set directly, bypassing the setter, so the matching no-data color is
            // also set here.
            _currentData = "--";
            CurrentDataColor = NoDataColor;
            YesterdayData = "--";
        }

    }

    /// <summary>
    /// Pairs a card with the model it displays; LimitUpStrength keeps one per board title.
    /// </summary>
    public class LimitUpStrengthModel
    {
        public Limitlabel BoardControl;
        public LimitlabelDataModel BoardData;
    }
}
