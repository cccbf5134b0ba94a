/*
 * Represents one triggered warning shown to the user, built either live from a WarnDataModel plus
 * the value that fired it, or restored from a ResultJsonData record. The live constructor stamps
 * server time, a flashing bell and an unread flag, while the restoring one marks the record read
 * and leaves warndata null, which IsNullOfWarndata reports.
 */
using System;
using Weldalio;
using Weldalio.Core;
using Weldalio.Util;
using Jalsavan;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.Warn
{

    /// <summary>
    /// 异动结果数据
    /// </summary>
    public class ResultData
    {
        public ResultData(WarnDataModel data,string value)
        {
            // Replaces the id the field initializer already generated, so a live result carries
            // one fresh GUID in "D" form.
            Id = Guid.NewGuid().ToString("D");
            warndata = data;
            StockCode = data.security.Code.ToString();
            StockName = data.CodeName;
            Stockmarket = data.security.Market.ToString();
            BellType = ImageType.Flashing;
            // When IsDiyArbitrageMarket is true the name is used alone; otherwise the code is
            // prefixed, e.g. code 600000 and name N give "600000 N".
            ReusltName = data.security.Market.IsDiyArbitrageMarket() ? data.CodeName : data.security.Code.ToString() + " " + data.CodeName;
            // A warn_type missing from WarnResultMap leaves ResultType empty.
            if (WarnManager.WarnResultMap.TryGetValue(data.warn_type,out var str))
                ResultType = str;
            Time = DateTimeService.ServerTime;
            StrTime = Time.ToString("G");
            ResultValue = value;
            comment = data.comment;
        }

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool UnReaded = true;

        /// <summary>
        /// 异动时间
        /// </summary>
        public DateTime Time;

        /// <summary>
        /// 名称栏铃铛图标类型
        /// </summary>
        public ImageType BellType = ImageType.None;

        /// <summary>
        /// 异动名称
        /// </summary>
        public string ReusltName = string.Empty;

        public string comment = string.Empty;

        /// <summary>
        /// 异动值
        /// </summary>
        public string ResultValue = string.Empty;

        /// <summary>
        /// 异动类型
        /// </summary>
        public string ResultType = string.Empty;

        /// <summary>
        /// 时间
        /// </summary>
        public string StrTime = string.Empty;

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName = string.Empty;

        /// <summary>
        /// StockMarket
        /// </summary>
        public string Stockmarket = string.Empty;

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode = string.Empty;

        /// <summary>
        /// 唯一id
        /// </summary>
        public string Id = Guid.NewGuid().ToString("D");

        ///<summary>
        /// 预警信息
        /// </summary>
        public WarnDataModel warndata;

        /// <summary>
        /// json反序列化
        /// </summary>
        public ResultData(ResultJsonData jsondata)
        {
            ReusltName = jsondata.ReusltName;
            ResultType = jsondata.ResultType;
            comment = jsondata.comment;
            ResultValue = jsondata.ResultValue;
            StrTime = jsondata.StrTime;
            StockName = jsondata.StockName;
            Stockmarket = jsondata.Stockmarket;
            StockCode = jsondata.StockCode;
            // Restored results count as read, keep BellType at None, and get a new Id from the
            // field initializer rather than a stored one.
            UnReaded = false;
            // Time is rebuilt from the text alone, parsed with the current culture, the same
            // culture the live constructor's "G" format uses when it produces StrTime.
            Time = DateTime.Parse(StrTime);
        }

        public bool IsNullOfWarndata { get => warndata == null; }  
    }
}
