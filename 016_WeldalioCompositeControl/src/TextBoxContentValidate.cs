/*
 * Builds validation delegates for text input. Each factory captures lower and upper bounds,
 * whether empty text is allowed, and a display name. It returns a function that maps a string to a
 * ResultInfo: code 0 with "ok" on success, or -1 with a message. Empty input is checked first,
 * then parsing, then the lower and upper bounds, which are both inclusive.
 */
using Flight.Base;
using System;

namespace Weldalio.CompositeControl
{
    public class TextBoxContentValidate
    {
        /// <summary>
        /// 非空校验 int型 （含上下限）
        /// </summary>
        /// <param name="downLimit">下限</param>
        /// <param name="upLimit">上限</param>
        /// <param name="isAllowEmpty">是否允许空值</param>
        /// <param name="name">该数值的名称如设置,价格
        /// </param>
        /// <returns></returns>
        public static Func<string, ResultInfo> GetNotNullableIntValidateRule(
          int downLimit = Int32.MinValue, int upLimit = Int32.MaxValue, bool isAllowEmpty = false,  string name = "正确的数值")
        {
            // With downLimit 1 and upLimit 10: "0" fails with the lower-bound message, "10" passes
            // because bounds are inclusive, "abc" gets the format message, and "" passes only when
            // isAllowEmpty is true.
            return text =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    if (isAllowEmpty)
                    {
                        return new ResultInfo(0, "ok");
                    }
                    else
                    {
                        return new ResultInfo(-1, "请输入" + name);
                    }
                }
                else
                {
                    // Text outside the Int32 range fails int.TryParse, so it gets the format
                    // message rather than a bound message.
                    if (int.TryParse(text, out int intText))
                    {
                        // The default name is used in the empty-input message but is swapped for a
                        // shorter phrase in bound messages. Because name is a captured parameter,
                        // the reassignment persists, so after one number has been parsed, later
                        // empty-input messages from the same delegate also use the shorter phrase.
                        name = name == "正确的数值" ? "该数值" : name;
                        if (intText < downLimit)
                        {
                            return new ResultInfo(-1, $"{name}不可小于{downLimit}");
                        }
                        if (intText > upLimit)
                        {
                            return new ResultInfo(-1, $"{name}不可大于{upLimit}");
                        }
                        return new ResultInfo(0, "ok");
                    }
                    else
                    {
                        return new ResultInfo(-1, "数值输入格式不正确");
                    }
                }
            };
        }

        /// <summary>
        /// 非空校验 double型 （含上下限）
        /// </summary>
        /// <param name="downLimit">下限</param>
        /// <param name="upLimit">上限</param>
        /// <param name="isAllowEmpty">是否允许空值</param>
        /// <param name="name">该数值的名称如设置,价格
        /// </param>
        /// <returns></returns>
        public static Func<string, ResultInfo> GetNotNullableDoubleValidateRule(
          double downLimit = Double.MinValue, double upLimit = Double.MaxValue, bool isAllowEmpty = false, string name = "正确的数值")
        {
            return text =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    if (isAllowEmpty)
                    {
                        return new ResultInfo(0, "ok");
                    }
                    else
                    {
                        return new ResultInfo(-1, "请输入" + name);
                    }
                }
                else
                {
                    // double.TryParse follows the current culture, so the accepted decimal
                    // separator and grouping depend on it; with the default bounds, any finite
                    // parsed value passes.
                    if (double.TryParse(text, out double doubleText))
                    {
                        // As in the int rule, this reassignment of the captured name persists for
                        // later calls of the same delegate.
                        name = name == "正确的数值" ? "该数值" : name;
                        if (doubleText < downLimit)
                        {
                            return new ResultInfo(-1, $"{name}不可小于{downLimit}");
                        }
                        if (doubleText > upLimit)
                        {
                            return new ResultInfo(-1, $"{name}不可大于{upLimit}");
                        }
                        return new ResultInfo(0, "ok");
                    }
                    else
                    {
                        return new ResultInfo(-1, "数值输入格式不正确");
                    }
                }
            };
        }
    }
}
