/*
 * Static entry points that any thread can call: each one queues its work on the application
 * dispatcher and passes the title, message, optional account and a tip type to
 * MessageWorker.SetResult. As a result, MessageWorker's static collections are handled on the
 * dispatcher thread. Errors get a fixed label in front of the message. Success tips are dropped,
 * with nothing queued, when SettingCache disables them.
 */
using Flight.Base;
using Flight.Sdk;
using System.Windows;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 消息提示框
    /// </summary>
    public class MessageTip
    {
        /// <summary>
        ///  设置错误提示
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="message">内容</param>
        public static void SetError(string title, string message, BrokerAccount account = null)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MessageWorker.SetResult(account, title, "原因：" + message, MessageTipType.Error);
            });
        }

        /// <summary>
        ///  设置成功提示
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="message">内容</param>
        public static void SetSuccees(string title, string message, BrokerAccount account)
        {
            // The setting is read on the caller's thread before anything is queued.
            if (SettingCache.Instance.SuccessWindowTip == false)
            {
                return;
            }

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MessageWorker.SetResult(account, title, message, MessageTipType.Success);
            });
        }

        /// <summary>
        ///  设置警告提示
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="message">内容</param>
        public static void SetWarn(string title, string message, BrokerAccount account = null)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MessageWorker.SetResult(account, title, message, MessageTipType.Warn);
            });
        }
    }
}
