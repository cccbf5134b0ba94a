using Weldalio.Sdk;
using Weldalio.Core;
using System.Collections.Generic;

namespace Module.StarsSkyPicture
{
    /// <summary>
    /// Shared by both canvases; its range fields are changed in place by panning and zooming, and
    /// reply_data order fixes which dot is which.
    /// </summary>
    public class full_security_data
    {
        /// <summary>
        /// 股票集合
        /// </summary>
        public  List<security_data> reply_data;
        /// <summary>
        /// x轴最大值
        /// </summary>
        public double x_max;
        /// <summary>
        /// X轴最小值
        /// </summary>
        public double x_min;
        /// <summary>
        /// Y轴最大值
        /// </summary>
        public double y_max;
        /// <summary>
        ///Y轴最小值
        /// </summary>
        public double y_min;
    }
    /// <summary>
    /// One plotted security: its X and Y position values plus the quote fields the tooltip shows,
    /// where NaN means unavailable.
    /// </summary>
    public class security_data
    {
        /// <summary>
        /// 股票对象
        /// </summary>
        public Security se;
        /// <summary>
        /// 股票名
        /// </summary>
        public string security_name;
        /// <summary>
        /// Y主数据
        /// </summary>
        public double y_value;
        /// <summary>
        /// X主数据
        /// </summary>
        public double x_value;
        /// <summary>
        /// 最新价
        /// </summary>
        public double latest;
        /// <summary>
        /// A positive, negative or zero value picks the tooltip's rise, fall or neutral colour.
        /// </summary>
        public double rise_amount;
        public double rise_precent;
    }
}
