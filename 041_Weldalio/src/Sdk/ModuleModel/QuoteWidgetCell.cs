/*
 * Holds fixed labels used as widget property names, and a simple point that pairs a numeric value
 * with its time.
 */
using System;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.DataModel;

namespace Weldalio.Sdk.ModuleModel
{
    public sealed class WidgetPropertyNames
    {
        public WidgetPropertyNames()
        {
          
        }
        public static string Group { get; } = "关联分组";
        public static string Title { get; } = "标题";
        public static string Security { get; } = "代码";
    }
    /// <summary>
    /// The fields are public and set once by the constructor; nothing here checks or orders them.
    /// </summary>
    public class PolylinePpoint
    {
        public double value;
        public DateTime date_time;
        public PolylinePpoint(double value, DateTime date_time)
        {
            this.value = value;
            this.date_time = date_time;
        }
    }
}
