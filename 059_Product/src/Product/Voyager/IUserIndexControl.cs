/*
 * Declares an enum for where a security entry comes from, a three-value control slot enum, and an
 * interface exposing three settable Security properties.
 */
using Weldalio.Core;
using System.Windows;

namespace Product.Voyager
{
    public enum IsWhereFrom
    {
        noWhere,
        txt,
        userCtrl
    }

    /// <summary>
    /// 小窗口股票显示文字小于显示最大值时
    /// 显示的控件编号需要的枚举值
    /// </summary>
    public enum ControlId
    {
        one,
        two,
        three
    }

    public interface ISetThreeSecurity
    {
        Security one_securty { get; set; }
        Security tow_securty { get; set; }
        Security three_securty { get; set; }
    }
}
