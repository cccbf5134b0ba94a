/*
 * Exports, through MEF's Export attribute, a viewable module keyed by
 * InternalKeys.ShanghaiHongkongTitle whose widget is a HongkongInfoBoardWidget bound back to this
 * module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.HongkongInfoBoard
{
    [Export(typeof(ViewableModule))]
    public class HongkongInfoBoardModule : ViewableModule
    {
        public override Widget CreateWidget()
        {
            return new HongkongInfoBoardWidget(this);
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.ShanghaiHongkongTitle;
            }
        }
    }
}
