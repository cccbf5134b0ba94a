/*
 * Plain data holders: HotEventUrlItem carries one news entry (link, title, creation time), and
 * TriggerTitle is a title-link pair whose strings start empty rather than null.
 */
using System;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class HotEventUrlItem
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public DateTime CreateTime { get; set; }
    }

    public class TriggerTitle
    {
        public string Title { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
    }
}
