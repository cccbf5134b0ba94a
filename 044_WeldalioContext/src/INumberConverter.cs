using System.Globalization;

namespace Weldalio.Context
{
    /// <summary>
    /// 负责指标数据的转换与语言设置
    /// 建议逻辑做到这一层就足够了
    /// 因为各个组织方针的土壤因素，金额单位不容易做到统一，显示格式依赖业务场景，这样的结构设置保证了复用性
    /// </summary>
    public interface INumberConverter : IWeldalioInterface
    {
        /// <summary>
        /// 根据值的大小，返回合适的单位
        /// 单位直接与金额挂钩是不好的，因为：
        ///     对于人民币我们可以使用万/亿元
        ///     但是美元是没有规定需要结算万/亿美元的
        ///  所以需要根据具体业务来定，不能与标准的单位绑定起来
        /// </summary>
        NumberUnit GetSuitedUnit(double value, CultureInfo cultureInfo = null);

        /// <summary>
        /// 根据值得大小、区域设置，返回合适的单位
        /// </summary>
        NumberUnit GetSuitedUnit(double minValue, double maxValue, CultureInfo cultureInfo = null);

        /// <summary>
        /// 预非格式的出数方法（不建议业务层使用该方法，使用ConvertToStringByDecimalPlace和ConvertToStringBySignificantDigits获取字符串数据）
        /// </summary>
        string ConvertToString(double value, CultureInfo cultureInfo = null);
        
        /// <summary>
        /// 转换为带格式的字符串
        /// </summary>
        /// <param name="value">数值</param>
        /// <returns>转换后的字符串</returns>
        string ConvertToString(double value, NumberUnit unit);


        /// <summary>
        /// 转换为带格式的字符串
        /// </summary>
        string ConvertToStringByDecimalPlace(double value, int decimalPlace, bool removeEndZero, NumberUnit unit);

        /// <summary>
        /// 转换为带格式的字符串
        /// </summary>
        string ConvertToStringBySignificantDigits(double value, int significantDigits, bool removeEndZero, NumberUnit unit);
    }
}
