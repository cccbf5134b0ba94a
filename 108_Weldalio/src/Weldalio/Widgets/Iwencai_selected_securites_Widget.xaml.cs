/*
 * Provides WPF binding helpers for showing stock-picking conditions and the current selection: a
 * template selector that chooses between an input template and a selected-item template for each
 * condition child, and two multi-value converters that turn bound values into a
 * SelectionInfoModel. Both converters read their inputs by position and branch on how many values
 * the binding passes, so the order of bindings in markup decides which value becomes marking,
 * content or title. Content text is built by joining labels or segments with "或". Neither
 * converter supports converting back; ConvertBack always throws NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Weldalio.Api.Quotes;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Chooses a data template for each condition child by its Type string; if the matching
    /// template property is left unset, null is returned for that case.
    /// </summary>
    public class ConditionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate InputTemplate
        {
            get;
            set;
        }

        public DataTemplate SelectedTemplate
        {
            get;
            set;
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is SmartStockConditionChild c)
            {
                // Only the exact, case-sensitive value "input" selects InputTemplate; any other
                // Type, null included, gets SelectedTemplate.
                if (c.Type == "input")
                {
                    return InputTemplate;
                }
                return SelectedTemplate;
            }
            // Items that are not condition children get whatever the base selector chooses.
            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// 添加已选条件信息和已选证券模块。
    /// </summary>
    public class SelectionInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// Positions are fixed: value 0 is marking, value 1 is content, and value 2 is title. The
        /// count of values decides which fields are filled, and any count other than one to three
        /// yields null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() == 3)
            {
                var content = values[1]?.ToString();
                if (!string.IsNullOrEmpty(content))
                {
                    // Content is rewritten only when it ends in ';': the last ';' is dropped and
                    // every remaining ';' becomes "或". For example, "A;B;" becomes "A或B", while
                    // "A;B" stays unchanged.
                    if (content.LastOrDefault().Equals(';'))
                    {
                        content = content.Remove(content.Length - 1);
                        content = content.Replace(";", "或");
                    }
                }
                
                return new SelectionInfoModel()
                {
                    Marking = values[0]?.ToString(),
                    Content = content,
                    Title = values[2]?.ToString(),
                };
            }
            else if (values.Count() == 2)
            {
                // With two values the content is passed through untouched, semicolons included.
                return new SelectionInfoModel()
                {
                    Marking = values[0]?.ToString(),
                    Content = values[1]?.ToString(),
                };
            }
            else if (values.Count() == 1)
            {
                return new SelectionInfoModel()
                {
                    Marking = values[0]?.ToString(),
                };
            }
            else
            {
                return null;
            }
            
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// 添加已选条件信息模块。
    /// </summary>
    public class ConditionSelInfoConverter : IMultiValueConverter
    {
        /// <summary>
        /// In the five-value form, 0 is marking, 1 is content, 2 is a prefix and 3 is the
        /// grandchild list; the four-value form moves prefix and list to 1 and 2 and has no
        /// content. A non-empty prefix means the text is rebuilt from the checked grandchildren;
        /// otherwise the plain values are shown.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values != null && values.Count() == 5)
            {
                if(!string.IsNullOrEmpty(values[2]?.ToString()))
                {
                    var values1 = values[3] as List<SmartStockConditionGrandChild>;
                    // If the bound value is not a List of grandchildren, nothing is returned here,
                    // and the method ends with null.
                    if (values1 != null)
                    {
                        var checkedContent = string.Empty;
                        // Checked labels are joined with "或", and the prefix goes only before the
                        // first one. For example, prefix "P" with "x" and "z" checked gives
                        // "Px或z". If nothing is checked, Content stays empty.
                        foreach (var item in values1)
                        {
                            if (item.IsChecked)
                            {
                                if (string.IsNullOrEmpty(checkedContent))
                                {
                                    checkedContent = values[2].ToString() + item.Label;
                                }
                                else
                                {
                                  checkedContent = checkedContent + "或" + item.Label;
                                }
                            }
                        }
                        return new SelectionInfoModel()
                        { 
                            Marking = values1.FirstOrDefault()?.Parents,
                        Content = checkedContent
                        };
                    }
                }
                else
                {
                    return new SelectionInfoModel()
                    {
                        Marking = values[0]?.ToString(),
                        Content = values[1]?.ToString(),
                    };
                }
                
            }
            else if (values != null && values.Count() == 4)
            {
                if (!string.IsNullOrEmpty(values[1]?.ToString()))
                {
                    var values1 = values[2] as List<SmartStockConditionGrandChild>;
                    if (values1 != null)
                    {
                        var checkedContent = string.Empty;
                        foreach (var item in values1)
                        {
                            if (item.IsChecked)
                            {
                                if (string.IsNullOrEmpty(checkedContent))
                                {
                                    checkedContent = values[1].ToString() + item.Label;
                                }
                                else
                                {
                                    checkedContent = checkedContent + "或" + item.Label;
                                }
                            }
                        }
                        return new SelectionInfoModel()
                        {
                            Marking = values1.FirstOrDefault()?.Parents,
                            Content = checkedContent
                        };
                    }

                }
                else
                {
                    return new SelectionInfoModel()
                    {
                        Marking = values[0]?.ToString(),
                    };
                }
            }
            // Reached for null values, for counts other than four or five, or when the list slot
            // does not hold a List of grandchildren.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
