/*
 * Routes the static ProductEvents.LayoutModeChanged event to listeners through WPF weak
 * references, so listeners can be collected without unsubscribing. CurrentManager lazily creates
 * one manager for this type. WPF calls StartListening when the first listener for a source arrives
 * and StopListening when none remain.
 */
using System;
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    public class LayoutModeChangedEventMananger : WeakEventManager
    {
        public static void AddListener(object source, IWeakEventListener e)
        {
            LayoutModeChangedEventMananger.CurrentManager.ProtectedAddListener(source, e);
        }
        public static void RemoveListener(object source, IWeakEventListener e)
        {
            LayoutModeChangedEventMananger.CurrentManager.ProtectedRemoveListener(source, e);
        }
        // finally, here's our shared instance
        public static LayoutModeChangedEventMananger CurrentManager
        {
            get
            {
                var manager = WeakEventManager.GetCurrentManager(typeof(LayoutModeChangedEventMananger)) as LayoutModeChangedEventMananger;

                if (manager == null)
                {
                    manager = new LayoutModeChangedEventMananger();
                    WeakEventManager
                        .SetCurrentManager(typeof(LayoutModeChangedEventMananger), manager);
                }

                return manager;
            }
        }
        protected override void StartListening(object source)
        {
            // The static event is subscribed whatever source is passed in.
            ProductEvents.LayoutModeChanged += new LayoutModeChangedEventHandler(this.theme_changed);
        }
        protected override void StopListening(object source)
        {
            ProductEvents.LayoutModeChanged -= new LayoutModeChangedEventHandler(this.theme_changed);
        }
        /// <summary>
        /// The event is delivered with ProductEvents.current as the source, so only listeners added
        /// with that object as their source receive it.
        /// </summary>
        public void theme_changed(object o, EventArgs e)
        {
            DeliverEvent(ProductEvents.current, e);
        }
    }

}
