#nullable enable

using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.DisplayScheme
{
		/// <summary>
		/// 返回前景色的键,需要到资源管理器里面获取对应的颜色.
		/// </summary>
		public interface IColorKeyConverter: IWeldalioInterface
		{
				/// <summary>
				/// 返回使用当前用户的主题设置的字体颜色.当用户更换主题时（或者取消还原时），相关的brushKey也会发生变化
				/// </summary>
				/// <param name="colorName"></param>
				/// <returns>返回颜色的key.遵循布局要求.比如“plain”的返回：“",norFontBrush">“medium”返回：“mediFontBrush"；
				/// 当使用light或者dark主题时，返回".lightFontBrush"</returns>
				string GetSingleBrush(string colorName);

				/// <summary>
				/// 返回基于当前值与基准值使用当前用户的主题从标红标绿的配置文件获取前景色.这里要确保0返回普通颜色"Plain"
				/// </summary>
				/// <param name="value">当前值,如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <param name="base_value">基准值，如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <returns></returns>
				string GetCompareBaseBrush(double value, double base_value);

				/// <summary>
				/// 返回基于当前值与基准值使用当前用户的主题从标红标绿的配置文件获取前景色.这里要确保0返回普通颜色"plain"
				/// </summary>
				/// <param name="security">通用股票类型,用于处理当前股票的涨跌幅从标红标绿的设置文件里面获取颜色colorkey值.如果为null,那么不考虑涨跌幅，以免有些不符合股票计算规则的股票类型计算出来的涨跌幅为0.</param>
				/// <param name="id">通用数据类型,用于处理当前股票的涨跌幅从标红标绿的设置文件里面获取颜色colorkey值.如果为null,那么不考虑涨跌幅，以免有些不符合股票计算规则的股票类型计算出来的涨跌幅为0.</param>
				/// <param name="value">当前值,如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <param name="base_value">基准值，如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <returns></returns>
				string GetCompareBaseBrush(Security security, Field id, double value, double base_value);

				/// <summary>
				/// 返回基于当前值与基准值使用当前用户的主题从标红标绿的配置文件获取前景色.这里要确保0返回普通颜色"Plain"
				/// </summary>
				/// <param name="security">通用股票类型,用于处理当前股票的涨跌幅从标红标绿的设置文件里面获取颜色colorkey值.如果为null,那么不考虑涨跌幅，以免有些不符合股票计算规则的股票类型计算出来的涨跌幅为0.</param>
				/// <param name="id">通用数据类型,用于处理当前股票的涨跌幅从标红标绿的设置文件里面获取颜色colorkey值.如果为null,那么不考虑涨跌幅，以免有些不符合股票计算规则的股票类型计算出来的涨跌幅为0.</param>
				/// <param name="value">当前值,如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <param name="ref_id">基准值所属的数据类型</param>
				/// <param name="base_value">基准值，如果为浮点数，则需要确保浮点数的精度和他最后展示出来的精度一致</param>
				/// <returns></returns>
				string GetCompareBaseBrush(Security security, Field id, double value, Field ref_id, double base_value);

				/// <summary>
				/// 返回根据数据场景进行标红标绿返回当前文本的颜色
				/// </summary>
				/// <param name="security"></param>
				/// <param name="id"></param>
				/// <param name="text"></param>
				/// <returns></returns>
				string GetBrushByText(Security security, Field id, string text);

				/// <summary>
				/// 获得颜色值
				/// </summary>
				/// <param name="security"></param>
				/// <param name="id"></param>
				/// <param name="colorFormat"></param>
				/// <param name="fieldsData"></param>
				/// <returns></returns>
				string GetColor(Security? security, Field id, string colorFormat, IReadOnlyDictionary<Field, object?> fieldsData);
		}
}
#nullable restore
