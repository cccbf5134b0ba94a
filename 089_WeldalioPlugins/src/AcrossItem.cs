/*
 * Plain data holder for one display entry: title, value text, tooltip and underline flag, plus
 * string keys for the value brush, colour format, value format and feature; it has no behavior.
 */
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Sdk;
using Weldalio.UI;
using Microsoft.Expression.Drawing.Core;

namespace Weldalio.Plugins
{
    class AcrossItem
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
        public string ValueBrushKey { get; set; }
        public bool IsUnderline { get; set; }
        public string Tooltips { get; set; }
        public string FeatureGuid { get; set; }
        public string ColorFormat { get; set; }
        public string ValueFormat { get; set; }
    }
}
