/*
 * Callback holder; BlockSameMTPlugin invokes OnLayoutChanged after each page layout switch.
 */
using System;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Config;

namespace Weldalio.Plugins
{
    public class BlockSameEvent
    {
        public Action<LayoutConfig> OnLayoutChanged;
        public Action<Security> OnSecurityChanged;


    }
}
