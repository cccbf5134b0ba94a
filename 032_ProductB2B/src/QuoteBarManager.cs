/*
 * Holds QuoteBar controls side by side in a dock panel and exposes them by list or by position.
 * Add and Remove change the panel's children directly, and Bars and GetItem read them back in
 * child order.
 */
using Weldalio;
using Weldalio.UI;
using Weldalio.Widgets;
using Weldalio.Sdk;
using Weldalio.Core;
using System.Windows;
using System.Windows.Controls;
using System.Net.Sockets;
using Weldalio.Core.Common;
using System.Collections.Generic;


namespace Product.B2B
{
    public class QuoteBarManager : UserControl
    {
        /// <summary>
        /// LastChildFill is false, so the last bar keeps its own width instead of filling the rest
        /// of the panel.
        /// </summary>
        public DockPanel root_dock = new DockPanel { LastChildFill = false };

        public QuoteBarManager()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
            this.Content = root_dock;
        }

        public void Add(QuoteBar sbi)
        {
            root_dock.Children.Add(sbi);
        }
        public void Remove(QuoteBar sbi)
        {
            root_dock.Children.Remove(sbi);
        }

        public List<QuoteBar> Bars
        {
            get
            {
                var ret = new List<QuoteBar>();
                foreach (var child in root_dock.Children)
                {
                    // The as cast means any child that is not a QuoteBar appears as a null entry.
                    ret.Add(child as QuoteBar);
                }
                return ret;
            }
        }

        /// <summary>
        /// Walks the children in order. It returns null when index is negative or past the last
        /// child.
        /// </summary>
        public QuoteBar GetItem(int index)
        {
            int now_tag = 0;
            foreach (var child in root_dock.Children)
            {
                if (now_tag == index)
                {
                    return child as QuoteBar;
                }
                now_tag++;
            }
            return null;
        }
    }
}
