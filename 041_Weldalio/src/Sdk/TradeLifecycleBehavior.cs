/*
 * Ties an object's bid/ask refresh callback to its element's load lifecycle through an attached
 * property. Storing an implementer sets the property, and the change handler re-attaches Loaded
 * and Unloaded hooks. Loaded subscribes the stored value's RefreshBidAskSigns to
 * TradePointManager.instance.OnBidAskNofity, and Unloaded removes it. Replacing or clearing the
 * value unsubscribes the old one.
 */
using System;
using System.Windows;

namespace Weldalio.Sdk
{
    public static class TradeLifecycleBehavior
    {
        public static readonly DependencyProperty BidAskNotifyProperty =
            DependencyProperty.RegisterAttached("BidAskNotify", typeof(Weldalio.Sdk.IBidAskDateReplyed), typeof(FrameworkElement),
            new PropertyMetadata(null, OnBidAskNotifyChanged));

        public static void MixinBidAskNotify(this Weldalio.Sdk.IBidAskDateReplyed act)
        {
            // Only implementers that are also FrameworkElements can store themselves; any other
            // implementer throws.
            var target = act as FrameworkElement;
            if (target != null)
            {
                target.SetValue(BidAskNotifyProperty, act);
            }
            else
            {
                throw new System.ArgumentException("MixinBidAskNotify只能使用于实现IBidAskDateReplyed接口的类型");
            }
        }

        public static void UnmixBidAskNotify(this FrameworkElement element)
        {
            // Setting null makes the change handler detach the old callback and the lifecycle
            // hooks without adding them back.
            element.SetValue(BidAskNotifyProperty, null);
        }


        static void OnBidAskNotifyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as FrameworkElement;
            if (target == null)
            {
                return;
            }

            // Removing before adding keeps at most one copy of each static handler per element,
            // however often the value changes.
            target.Loaded -= Fe_Loaded;
            target.Unloaded -= Fe_Unloaded;
            var oldAct = e.OldValue as Weldalio.Sdk.IBidAskDateReplyed;
            if (oldAct != null)
            {
                TradePointManager.instance.OnBidAskNofity -= oldAct.RefreshBidAskSigns;
            }
            if (e.NewValue != null)
            {
                // Subscription waits for Loaded, so a value set on an element that is already
                // loaded is not subscribed until Loaded fires again.
                target.Loaded += Fe_Loaded;
                target.Unloaded += Fe_Unloaded;
            }
        }

        private static void Fe_Unloaded(object sender, RoutedEventArgs e)
        {
            var fe = sender as UIElement;
            if (fe != null)
            {
                // Reads the current property value; a value replaced earlier was already
                // unsubscribed when it changed.
                var act = fe.GetValue(BidAskNotifyProperty) as Weldalio.Sdk.IBidAskDateReplyed;
                if (act != null)
                {
                    TradePointManager.instance.OnBidAskNofity -= act.RefreshBidAskSigns;
                }
            }
        }

        private static void Fe_Loaded(object sender, RoutedEventArgs e)
        {
            var fe = sender as UIElement;
            if (fe != null)
            {
                var act = fe.GetValue(BidAskNotifyProperty) as Weldalio.Sdk.IBidAskDateReplyed;
                if (act != null)
                {
                    TradePointManager.instance.OnBidAskNofity += act.RefreshBidAskSigns;
                }
            }
        }
    }
}
