/*
 * Event arguments carrying a security and an image type, both fixed by the constructor as readonly
 * fields.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// 异动事件参数
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public readonly Security security;
        public readonly ImageType type;

        public AlertEventArgs(Security sec, ImageType type)
        {
            security = sec;
            this.type = type;
        }
    }
}
