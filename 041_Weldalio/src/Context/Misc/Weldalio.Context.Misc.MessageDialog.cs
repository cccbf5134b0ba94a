/*
 * Forwards delete confirmations and positioned messages to the SDK Dialog.
 */
using System;
using Weldalio.Util;
using Weldalio.Sdk.Tip;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IMessageDialog))]
    class MessageDialog : Singleton<MessageDialog>, IMessageDialog
    {
        public bool ConfirmToDel(string msg, string title)
        {
            return Dialog.DelMsgShow(msg, title);
        }

        /// <summary>
        /// interval defaults to new TimeSpan(), which is zero, and is forwarded with the position
        /// as given.
        /// </summary>
        public void ShowMessage(string msg, double left, double top, TimeSpan interval =new TimeSpan())
        {
            Dialog.MsgShow(msg, left, top, interval);
        }
    }
}
