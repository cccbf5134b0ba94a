/*
 * Holds two timestamps taken around a send, from which the time spent waiting for a reply can be
 * measured.
 */
using System;

namespace Weldalio.Core.Protocols.Base
{
    public struct PackTimeStamps
    {
        /// <summary>
        /// The getters are readonly, so they can be read on readonly instances without a defensive
        /// copy.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime tBeforeSendDateTime;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime tAfterSendDateTime;

        /// <summary>
        /// 发送 Send 的时间
        /// </summary>
        public DateTime BeforeSendDateTime { readonly get => this.tBeforeSendDateTime; set => this.tBeforeSendDateTime = value; }
        /// <summary>
        /// Send 后到返回的时间
        /// </summary>
        public DateTime AfterSendDateTime { readonly get => this.tAfterSendDateTime; set => this.tAfterSendDateTime = value; }
    }
}
