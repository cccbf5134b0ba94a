using Weldalio.Context.Misc;
using Newtonsoft.Json;
using System;
using Weldalio.Core.DataModel;

namespace Weldalio.Sdk.StockWarn
{
	/// <summary>
	/// 消息类，封装用户所需要的几项属性，便于json类的序列化
	/// </summary>
	public class WarnMessage
	{
		/// <summary>  预警数据  </summary>
		internal WarnData WarnData { get; set; }

		/// <summary>  唯一标识  </summary>
		internal string ReusltName { get; set; }

		/// <summary>  留言备注  </summary>
		internal string Comment { get; set; }

		/// <summary>  预警值  </summary>
		internal string ResultValue { get; set; }

		/// <summary>  预警内容  </summary>
		internal string ResultType { get; set; }

		/// <summary>  时间  </summary>
        internal DateTime Time { get; set; }

		/// <summary> 显示时间  </summary>
        internal string StrTime { get; set; }

        /// <summary> 股票名称  </summary>
        internal string StockName { get; set; }

        /// <summary> 股票市场  </summary>
        internal string Stockmarket { get; set; }

        /// <summary> 股票代码  </summary>
        internal string StockCode { get; set; }

		/// <summary>  预警结果是否已读  </summary>
		internal bool IsBold { get; set; } = true;

		/// <summary>  气泡图标类型  </summary>
		public ImageType BellType { get; set; } = ImageType.TopRed;

        /// <summary>
        /// 预警CLR格式构建
        /// </summary>
        internal WarnMessage(WarnData data, string value)
        {
			this.WarnData = data;
			this.StockCode = data.Security.Code.ToString();
			this.StockName = data.CodeName;
			this.Stockmarket = data.Security.Market.ToString();
			this.BellType = ImageType.TopYellow;

			// The unique name is the code, a space, then the stock name, for example "600000
			// SomeName".
			this.ReusltName = data.Security.Code.ToString() + " " + data.CodeName;
			// The dictionary indexer throws if this warnType has no entry in WarnResultMap.
			this.ResultType = WarnConstants.WarnResultMap[data.warnType];
			this.Time = DateTime.Now;
			// The escaped slashes keep "/" as the separator whatever the culture's date separator
			// is, giving a value like "yyyy/MM/dd HH:mm:ss".
			this.StrTime = this.Time.ToString("yyyy\\/MM\\/dd HH:mm:ss");
			this.ResultValue = value;
			this.Comment = data.comment;
		}

		/*内部方法变为只准显示，不必传入data*/

		/// <summary>  JSON反序列化数据  </summary>
		internal WarnMessage(ResultJsonData jsondata)
        {
			this.ReusltName = jsondata.ReusltName;
			this.ResultType = jsondata.ResultType;
			this.Comment = jsondata.Comment;
			this.ResultValue = jsondata.ResultValue;
			this.StrTime = jsondata.StrTime;
			this.StockName = jsondata.StockName;
			this.Stockmarket = jsondata.Stockmarket;
			this.StockCode = jsondata.StockCode;
			// Results restored from JSON are always shown as already read.
			this.IsBold = false;

			// Time is rebuilt from the display string using the current culture, so sub-second
			// precision is lost. DateTime.Parse throws if StrTime is null or in a format the
			// culture does not accept.
			this.Time = DateTime.Parse(this.StrTime);
		}
	}
}
