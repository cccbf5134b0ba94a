using System;
using System.Collections.Generic;

namespace Weldalio.DrawLineLib.Models
{
    /// <summary>
    /// Class KeyPointData.
    /// </summary>
    public class KeyPointData
    {
        /// <summary>
        /// Gets key point index.
        /// </summary>
        /// <value>关键点下标.</value>
        public int KeyPointIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets is the base point.
        /// </summary>
        public bool IsBasePoint { get; set; }

        /// <summary>
        /// points distance,used for splitter
        /// </summary>
        public int Distance { get; set; }

        #region Time

        /// <summary>
        /// 实际Time
        /// Gets the time used for business logic.
        /// </summary>
        /// <value>定位时间.</value>
        public DateTime RealTime { get; set; }
        #endregion

        #region Data

        /// <summary>
        /// Gets or sets the value of the price.
        /// </summary>
        /// <value>The price.</value>
        public double Price { get; set; }

        /// <summary>
        /// Gets or sets the value of the open price.
        /// </summary>
        /// <value>开盘价.</value>
        public double OpenPrice { get; set; }

        #endregion
        #region Authorize

        /// <summary>
        /// Gets 复权状态值.
        /// </summary>
        /// <value>FuquanState.</value>
        public string FuquanState { get; set; } = string.Empty;
        #endregion

        /// <summary>
        /// Gets or sets extra properties, such as open close price, stockCode...
        /// </summary>
        public Dictionary<string, string> ExtraProperty { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the current display time.
        /// 当前数据下的时间
        /// </summary>
        /// <value>The current display time.</value>
        public DateTime CurrentDisplayTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyPointData"/> class.
        /// </summary>
        public KeyPointData()
        {
            // Here -1 marks a distance or price that has not been set. RealTime and
            // CurrentDisplayTime stay at DateTime's default, and KeyPointIndex also starts at -1.
            this.Distance = -1;
            this.Price = -1;
            this.OpenPrice = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyPointData"/> class.
        /// </summary>
        /// <param name="distance">Distance.</param>
        /// <param name="rtime">real time.</param>
        /// <param name="pr">Pr.</param>
        /// <param name="op">Op.</param>
        public KeyPointData(int distance, DateTime rtime, double pr, double op)
        {
            // Any distance or price is stored as given, with no check against the -1 sentinel.
            this.Distance = distance;
            this.RealTime = rtime;
            this.Price = pr;
            this.OpenPrice = op;
            // The display time starts equal to the real time, and each can change later without
            // the other.
            this.CurrentDisplayTime = rtime;
        }
    }
}
