#nullable enable
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.DisplayScheme
{
		/// <summary>
		/// Turns field values into display text. withPlus adds a plus sign and defaults to false.
		/// field_decimal defaults to -1, which no digit count can be, so passing 0 is not the same
		/// as omitting it. PercentageToText needs a non-null security while the other methods
		/// accept null. GetText takes the value as object, together with all field data, so
		/// composite cell formats can draw on other fields.
		/// </summary>
		public interface IFieldTextConverter: IWeldalioInterface
		{
				/// <param name="security">股票类型，用于判断属性是否不需要带i进行转换</param>
				/// <param name="id">数据ID</param>
				/// <param name="field_value">数据值</param>
				/// <param name="withPlus">==true加正号 false 无</param>
				/// <returns>返回适用于属性的通用文本转换，如股票类型中带有百万格式的：  返回“3.00百万”，
				/// 如价格类型 返回“100.3",
				/// 如可转债交易量 返回“300万”，
				/// 如增仓占比" 返回“82.63%”，</returns>
				string NumberToText(Security? security, Field id, double field_value, bool withPlus = false);

				/// <summary>
				/// 指定精确位数的数字转换为文本"
				/// </summary>
				/// <param name="field_value">数据值</param>
				/// <param name="field_decimal">数据显示的小数点后面保留的位数</param>
				/// <param name="withPlus">==true加正号 false 无</param>
				/// <returns>返回适用于属性的通用文本转换，如股票类型中带有百万格式的：  返回“3.00百万”，
				/// 如价格类型 返回“100.3",
				/// 如可转债交易量 返回“300万”，
				/// 如增仓占比" 返回“82.63%”，</returns>
				string PreciseToText(Security? security, Field id, double field_value, int field_decimal = -1,bool withPlus=false);

				/// <summary>
				/// 返回适用于属性的通用文本转换，如“#.###%”，如“15.56%”，
				/// </summary>
				/// <param name="security">股票类型，用于判断属性是否不需要带i进行转换</param>
				/// <param name="id">数据ID</param>
				/// <param name="field_value">数据值</param>
				/// <param name="field_decimal">数据显示的小数点后面保留的位数</param>
				/// <param name="withPlus">==true加正号 false 无</param>
				/// <returns></returns>
				string PercentageToText(Security security, Field id, double field_value, int field_decimal = -1,bool withPlus=false);

				/// <summary>
				/// 应用程序界面单元格数据转换为文本的唯一方法
				/// </summary>
				/// <param name="security">股票类型，用于判断属性是否不需要带i进行转换</param>
				/// <param name="id">数据ID</param>
				/// <param name="field_value">数据值</param>
				/// <param name="cell_format">单元格数据转换为文本的格式</param>
				/// <param name="fields_data">股票类型的数据集合，用于我们将变化率跟别的数据放一块时，生成对应的文本，如：“＋15.56%（每股派息2.5.元）”;
				/// （本格式也常常用于复合数据格式,这种复合数据会导致我们的属性根据cellformat无法简单地按照传统的#.##样式来进行转换;）</param>
				/// <returns>为单元格专属样式返回对应的文本数据,比如： 如“＋15.56%（每股派息2.5.元,固定两位小数）”
				/// 红涨“#．#％（每股派息#.#.元,自动根据账户设置显示小数位数）”；
				/// </returns>
				string GetText(Security? security, Field id, object field_value, string cell_format, IReadOnlyDictionary<Field, object?> fields_data);
		}
}
#nullable restore
