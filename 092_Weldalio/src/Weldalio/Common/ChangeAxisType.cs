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
    }
}
