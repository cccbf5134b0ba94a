/*
 * Event arguments whose only payload is one security, held in a public, writable field.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 表示将盘面切换到指定行情页的参数
    /// </summary>
    public class GotoSecuriyChartingArgs : EventArgs
    {
        public Security  code;
    }
}
