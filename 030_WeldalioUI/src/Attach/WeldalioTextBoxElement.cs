/*
 * Declares attached properties that give a text box numeric-entry settings (decimal places, step
 * size, upper and lower bounds, unit display) and visibility for its search and clear buttons.
 * None registers a change callback or inherits, so each value stays on the element it is set on.
 * It takes effect only where a style, template or control reads it through the getters.
 */
#region Using Directives

using System.Windows;
using Weldalio.UI.Data;

#endregion

namespace Weldalio.UI.Attach
{
    public class WeldalioTextBoxElement
    {
        #region DecimalPlacesProperty 小数位数

        /// <summary>
        /// Registered as int? so that null can be stored. The default 0 is a boxed int, which WPF
        /// accepts for a nullable-int property, so the getter returns 0 rather than null when
        /// nothing has been set.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.RegisterAttached("DecimalPlaces", typeof(int?), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(0));

        public static void SetDecimalPlaces(DependencyObject element, int? value)
        {
            element.SetValue(DecimalPlacesProperty, value);
        }

        public static int? GetDecimalPlaces(DependencyObject element)
        {
            return (int?)element.GetValue(DecimalPlacesProperty);
        }

        #endregion

        #region IncrementProperty 数字步长

        /// <summary>
        /// The default step is decimal.One, that is 1, so with nothing set a value of 4 would step
        /// to 5 or 3.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.RegisterAttached("Increment", typeof(decimal), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(decimal.One)
            );

        public static void SetIncrement(DependencyObject element, decimal value)
        {
            element.SetValue(IncrementProperty, value);
        }

        public static decimal GetIncrement(DependencyObject element)
        {
            return (decimal)element.GetValue(IncrementProperty);
        }

        #endregion

        #region MaxNumProperty 最大值

        /// <summary>
        /// The default is decimal.MaxValue and MinNum defaults to decimal.MinValue, together
        /// spanning the whole decimal range, so no bound applies until one is set; the two values
        /// are stored independently of each other.
        /// </summary>
        public static readonly DependencyProperty MaxNumProperty =
            DependencyProperty.RegisterAttached("MaxNum", typeof(decimal), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(decimal.MaxValue));

        public static void SetMaxNum(DependencyObject element, decimal value)
        {
            element.SetValue(MaxNumProperty, value);
        }

        public static decimal GetMaxNum(DependencyObject element)
        {
            return (decimal)element.GetValue(MaxNumProperty);
        }

        #endregion

        #region MinNumProperty 最小值

        public static readonly DependencyProperty MinNumProperty =
            DependencyProperty.RegisterAttached("MinNum", typeof(decimal), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(decimal.MinValue));

        public static void SetMinNum(DependencyObject element, decimal value)
        {
            element.SetValue(MinNumProperty, value);
        }

        public static decimal GetMinNum(DependencyObject element)
        {
            return (decimal)element.GetValue(MinNumProperty);
        }

        #endregion

        #region SearchButtonVisibilityProperty 查询按钮显隐性设置

        /// <summary>
        /// Visible by default, unlike ClearButtonVisibile, which starts Collapsed.
        /// </summary>
        public static readonly DependencyProperty SearchButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("SearchButtonVisibility", typeof(Visibility),
                typeof(WeldalioTextBoxElement),
                new PropertyMetadata(Visibility.Visible));

        public static void SetSearchButtonVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(SearchButtonVisibilityProperty, value);
        }

        public static Visibility GetSearchButtonVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(SearchButtonVisibilityProperty);
        }

        #endregion

        #region ShowNumberUnitProperty 显示数值单位

        public static readonly DependencyProperty ShowNumberUnitProperty =
            DependencyProperty.RegisterAttached("ShowNumberUnit", typeof(bool), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(false));

        public static void SetShowNumberUnit(DependencyObject element, bool value)
        {
            element.SetValue(ShowNumberUnitProperty, value);
        }

        public static bool GetShowNumberUnit(DependencyObject element)
        {
            return (bool)element.GetValue(ShowNumberUnitProperty);
        }

        #endregion

        #region ClearButtonVisibileProperty

        /// <summary>
        /// Starts Collapsed, so the clear button appears only where this is set to Visible or a
        /// style sets it.
        /// </summary>
        public static readonly DependencyProperty ClearButtonVisibileProperty =
            DependencyProperty.RegisterAttached("ClearButtonVisibile", typeof(Visibility), typeof(WeldalioTextBoxElement),
                new PropertyMetadata(Visibility.Collapsed));

        public static void SetClearButtonVisibile(DependencyObject element, Visibility value)
        {
            element.SetValue(ClearButtonVisibileProperty, value);
        }

        public static Visibility GetClearButtonVisibile(DependencyObject element)
        {
            return (Visibility)element.GetValue(ClearButtonVisibileProperty);
        }

        #endregion
    }
}
