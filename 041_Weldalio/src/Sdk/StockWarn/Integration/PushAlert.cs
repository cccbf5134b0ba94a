/*
 * Alert channel that shows a desktop notification made of the security name and the alert text,
 * joined by a space, with nulls treated as empty strings. Any exception from the bridge is
 * swallowed, so a failed notification never reaches the caller. NotificationBridge wraps the text
 * in NotifyData and passes it to the NotificationManager.NotifyIncomeFirst handler.
 */
using System;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using NotificationTypes = Weldalio.Context.Misc.NotificationTypes;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>推送提醒通道；对接右下角通知管理器。</summary>
	public sealed class PushAlert : IAlertChannel
	{
		public void OnTriggered(WarnEvent e)
		{
			try
			{
				NotificationBridge.Notify((e.SecurityName ?? string.Empty) + " " + (e.Text ?? string.Empty));
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// 通知管理器 NotifyData 的唯一构造点。
	/// 通知类型用 NotificationTypes.StockWarn，
	/// 经 NotificationManager.NotifyIncomeFirst（IsPopu=true）弹右下角。
	/// </summary>
	internal static class NotificationBridge
	{
		public static void Notify(string text)
		{
			var handler = NotificationManager.NotifyIncomeFirst;
			// With no registered handler the notification is dropped without error.
			if (handler == null) return;
			var args = new NotifyIncomeArgs
			{
				data = new NotifyData(NotificationTypes.StockWarn, "", text, "", "", "none",
					"", "", "", "", false),
				IsPopu = true
			};
			handler(null, args);
		}
	}
}
