using System;
using System.Windows.Data;
using System.Globalization;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class ChannelIDsToBoolConverter : IValueConverter
    {
        /// <summary>
        /// 将 ChannelIDs 类型转换为 bool 类型。
        /// </summary>
        /// <param name="value">要转换的 ChannelIDs 值。</param>
        /// <param name="targetType">目标类型。</param>
        /// <param name="parameter">附加参数。</param>
        /// <param name="culture">区域和文化信息。</param>
        /// <returns>转换后的 bool 值。</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-ChannelIDs value, including null, converts to false.
            if (value is ChannelIDs channelID)
            {
                // Only ChannelIDs.One maps to true. Every other enabled channel also shows false,
                // so this is narrower than IsEnabled.
                return channelID == ChannelIDs.One;
            }
            return false;
        }

        /// <summary>
        /// 将 bool 类型转换回 ChannelIDs 类型。
        /// </summary>
        /// <param name="value">要转换的 bool 值。</param>
        /// <param name="targetType">目标类型。</param>
        /// <param name="parameter">附加参数。</param>
        /// <param name="culture">区域和文化信息。</param>
        /// <returns>转换后的 ChannelIDs 值。</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, or anything that is not a bool, converts back to Disable. Any channel other
            // than One cannot round-trip through this converter.
            ChannelIDs channelID = ChannelIDs.Disable;
            if (value is bool boolValue && boolValue)
            {
                channelID = ChannelIDs.One;
            }

            return channelID;
        }
    }
}
