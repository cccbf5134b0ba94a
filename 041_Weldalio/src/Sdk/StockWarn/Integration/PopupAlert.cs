/*
 * Alert channel that opens a popup through an injected callback when bit 1 (PopWindow in
 * ModeCodec) of the event's trigger mode is set; a null callback makes it do nothing.
 */
using System;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>弹窗提醒通道；触发掩码含 PopWindow 位（1）时打开弹窗（开窗动作由注入的回调提供，解耦 UI）。</summary>
	public sealed class PopupAlert : IAlertChannel
	{
		private readonly Action<WarnEvent> _openWindow;

		public PopupAlert(Action<WarnEvent> openWindow)
		{
			_openWindow = openWindow;
		}

		public void OnTriggered(WarnEvent e)
		{
			if ((e.TriggerMode & 1) == 1)
				_openWindow?.Invoke(e);
		}
	}
}
