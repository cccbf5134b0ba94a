/*
 * Declares the Normal/Edit layout mode and a static change event, which
 * RaiseLayoutModeChangedEvent fires with a null sender.
 */
using System;
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
	public interface IMiniAppNotShowTab
	{
		MinAppType NotShowType{ get ; set ; }
	}
	public delegate void LayoutModeChangedEventHandler(object sender, LayoutModeEventArgs e);
    public enum LayoutMode
    {
        Normal,
        Edit
    }
    public class LayoutModeEventArgs : EventArgs
    {
        public LayoutMode CurrentLayoutMode;
    }

    public sealed class ProductEvents
    {
		public static event LayoutModeChangedEventHandler LayoutModeChanged;

        public static ProductEvents current = new ProductEvents();   

        public static void RaiseLayoutModeChangedEvent(LayoutMode mode)
        {
            // The local copy keeps a handler removed concurrently from nulling the event between
            // check and invoke.
            var handle = ProductEvents.LayoutModeChanged;

			handle?.Invoke(null, new LayoutModeEventArgs() { CurrentLayoutMode = mode });
        }
    }
}
