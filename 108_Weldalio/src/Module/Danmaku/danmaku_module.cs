/*
 * Exports this module through MEF as a ViewableModule under the Danmaku internal key; each
 * CreateWidget call returns a new DanmakuWidget bound to it.
 */
namespace Module.Danmaku
{
    using Weldalio.Sdk.ModuleModel;
    using System.ComponentModel.Composition;

    [Export(typeof(ViewableModule))]
    public class danmaku_module : ViewableModule
    {
        public danmaku_module()
        {
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.Danmaku;
            }
        }
        public override Widget CreateWidget()
        {
            return new DanmakuWidget(this);
        }
    }
}
