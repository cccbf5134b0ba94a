/*
 * A WPF weak event manager that passes on DiySecurityRangeWindow's static OnModified event without
 * that event holding strong references to listeners, which register through AddListener and
 * RemoveListener.
 */
using System;
using System.Windows;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Util;

using Flight.Sdk.BusinessModel;

using Weldalio.Sdk.ModuleModel;
using Unity;

namespace Weldalio.Widgets
{
    public class RangeModifyEventManager : WeakEventManager
    {
        public static void AddListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedAddListener(source, e);
        }

        public static void RemoveListener(object source, IWeakEventListener e)
        {
            CurrentManager.ProtectedRemoveListener(source, e);
        }

        /// <summary>
        /// Looks up the registered manager; on first use none exists, so one is created and
        /// registered for later calls.
        /// </summary>
        internal static RangeModifyEventManager CurrentManager
        {
            get
            {
                RangeModifyEventManager manager = GetCurrentManager(typeof(RangeModifyEventManager)) as RangeModifyEventManager;
                if (manager == null)
                {
                    manager = new RangeModifyEventManager();
                    SetCurrentManager(typeof(RangeModifyEventManager), manager);
                }
                return manager;
            }
        }

        /// <summary>
        /// The source argument is ignored because the handler attaches to a static event.
        /// </summary>
        protected override void StartListening(object source)
        {
            DiySecurityRangeWindow.OnModified += this.InvokeModified;
        }

        protected override void StopListening(object source)
        {
            DiySecurityRangeWindow.OnModified -= this.InvokeModified;
        }

        private void InvokeModified(object sender, EventArgs args)
        {
            // Delivers with DiySecurityRangeWindow.ObjMark as the source rather than the sender,
            // so only listeners added for that object receive it.
            base.DeliverEvent(DiySecurityRangeWindow.ObjMark, args);
        }
    }
}
