/*
 * Supplies the WPF value converters behind the login form's bindings. Some compute the visibility
 * of verification parts from the selected verification item and a certificate flag. Others map
 * between enum values and the list-item structs shown in combo boxes, or compute the checked state
 * of radio-style choices and auto-login options. The two multi-value visibility converters throw
 * NotSupportedException from ConvertBack. The single-value converters map back to an enum, to the
 * parameter, or to a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Product.B2B;
using Weldalio.Sdk.Auth;

namespace Product.B2B
{
    /// <summary>
    /// 验证方式显示转换
    /// </summary>
    class VerifyMultiVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Collapsed only for an SSLEncryption item without a true certificate flag; every other
        /// input gives Visible. values[0] is always read, and values[1] only for an SSL item, so
        /// the binding must supply two values.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = (Visibility)Visibility.Visible;
            {
                if(values[0] is VerifyListItem item)
                {
                    if (item.type == VerifyType.SSLEncryption)
                    {
                        if (values[1] is bool isSslCertificate && isSslCertificate)
                        {
                            result = (Visibility)Visibility.Visible;
                            return result;
                        }

                        result = (Visibility)Visibility.Collapsed;
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class SslDefaultMultiVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Visible only for an SSLEncryption item with a true certificate flag. With an SSL item
        /// and the flag false, this converter and the one above both give Collapsed; with a non-SSL
        /// item, the one above gives Visible and this one Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = (Visibility)Visibility.Collapsed;

            if (values[0] is VerifyListItem item && 
                item.type == VerifyType.SSLEncryption &&
                values[1] is bool isSslCertificate && isSslCertificate)
            {
                result = (Visibility)Visibility.Visible;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class YwlbTypesSelectedConverter : IValueConverter
    {
        /// <summary>
        /// The parameter must be the List&lt;YwlbListItem&gt; object itself. With no matching Type,
        /// FirstOrDefault returns a default struct (default Type, null Text), not null. Only a
        /// wrong value or parameter type gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is YWLBTypes ywlbType)
            {
                if (parameter is List<YwlbListItem> items)
                {
                    return items.FirstOrDefault(it => it.Type == ywlbType);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is YwlbListItem item)
            {
                return item.Type;
            }

            // Anything that is not a list item, including null, is written back as Putong.
            return YWLBTypes.Putong;
        }
    }

    class TradeRoutingTypesSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TradeRoutingTypes ywlbType)
            {
                if (parameter is List<TradeRoutingListItem> items)
                {
                    // Same lookup as the ywlb converter, with the same default-struct result when
                    // nothing matches.
                    return items.FirstOrDefault(it => it.Type == ywlbType);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TradeRoutingListItem item)
            {
                return item.Type;
            }

            // A non-item value writes back UnKnow, which makes GetYwlbTypesId fall back to the
            // ywlb digit.
            return TradeRoutingTypes.UnKnow;
        }
    }

    /// <summary>
    /// 特殊业务列表选中判断
    /// </summary>
    class YwlbTypesCheckedConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;

            if (value is YWLBTypes ywlb)
            {
                // The parameter must be a boxed YWLBTypes; a plain string parameter from XAML
                // never matches, so the result stays false.
                if (parameter is YWLBTypes targetValue)
                {
                    if (ywlb == targetValue)
                        result = true;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checking writes the parameter back; unchecking returns null.
            if (value is bool target && target)
                return parameter;
            return null;
        }
    }

    class L2LoginTypeCheckedConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Same matching rule as the ywlb converter: the value and a boxed L2LoginTypes parameter
        /// must be equal.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;

            if (value is L2LoginTypes loginType)
            {
                if (parameter is L2LoginTypes targetValue)
                {
                    if (loginType == targetValue)
                        result = true;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool target && target)
                return parameter;
            return null;
        }
    }

    class AutoLoginRzrqCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = false;
            if (value is LoginOtherAccount loginOtherAccount)
            {
                // Only Auto shows as checked; Only and None both show unchecked.
                if (loginOtherAccount == LoginOtherAccount.Auto)
                {
                    result = true;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = LoginOtherAccount.None;
            if(value is bool target)
            {
                // Unchecking writes None, never Only.
                result = target ? LoginOtherAccount.Auto : LoginOtherAccount.None;
            }

            return result;
        }
    }

    class AutoLoginPtjyCheckedConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 外部enable默认为true，内部控制
            var enable = true;
            // The result is false only when exactly two values arrive, the second is Visible and
            // the first is Only. For example, Only with Collapsed still gives true.
            if (values.Length == 2)
            {
                if(values[0] is LoginOtherAccount loginOtherAccount && values[1] is Visibility visibility)
                {
                    if (visibility == Visibility.Visible)
                    {
                        if (loginOtherAccount == LoginOtherAccount.Auto)
                        {
                            enable = true;
                        }
                        else if (loginOtherAccount == LoginOtherAccount.Only)
                        {
                            enable = false;
                        }
                    }
                }
            }
           
            return enable;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            var loginOtherAccount = LoginOtherAccount.None;
            if (value is bool target)
            {
                loginOtherAccount = target ? LoginOtherAccount.Auto : LoginOtherAccount.None;
            }

            // Two values are returned to match the two bindings: the bool mapped to Auto or None,
            // and Visible for the second.
            return new object[] { loginOtherAccount, Visibility.Visible };
        }
    }
}
