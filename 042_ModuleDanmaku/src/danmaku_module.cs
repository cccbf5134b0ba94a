/*
 * Exported for composition as a viewable module under the danmaku key; it creates a DanmakuWidget
 * bound to itself.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.Danmaku
{
    [Export(typeof(ViewableModule))]
    public class danmaku_module : ViewableModule
    {
        public override ModuleKey key { get { return InternalKeys.Danmaku; } }
        public override Widget CreateWidget()
        {
            return new DanmakuWidget(this);
        }
    } //class danmaku_module
}
