using Weldalio.Sdk;

namespace Weldalio.Common
{
    public static class ChangeAxisType
    {
        private static string _change_axis_type = string.Empty;
        /// <summary>
        /// Lazily taken from the chart configuration on first read; assigning an empty string makes
        /// the next read reload it from the configuration.
        /// </summary>
        public static string change_axis_type
        {
            get
            {
                if (_change_axis_type == string.Empty)
                {
                    _change_axis_type = ChartConfigManager.ChartShowConfig.CoordinateSwitch.ToString();
                }
                return _change_axis_type;
            }
            set
            {
                _change_axis_type = value;
            }
        }

        /// <summary>
        /// "true" while the trend chart's value axis is scaled to the limit-up/limit-down prices (the chart
        /// group's menu item sets and reads it); "false" until the user turns it on.
        /// </summary>
        public static string limit_up { get; set; } = "false";
    }
}
