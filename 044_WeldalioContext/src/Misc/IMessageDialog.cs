/*
 * Pairs a yes/no delete confirmation with a message shown at a given screen position; the interval
 * defaults to a zero TimeSpan.
 */
using System;

namespace Weldalio.Context.Misc
{
    public interface IMessageDialog : IWeldalioInterface
    {
        /// <summary>
        /// 确认删除
        /// </summary>
        bool ConfirmToDel(string msg, string title);

        void ShowMessage(string msg, double left, double top, TimeSpan interval = default);
    }
}
