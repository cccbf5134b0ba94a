/*
 * Exported through MEF as a ViewableModule keyed by InternalKeys.BidAskRankBoard, and each
 * CreateWidget call builds a new BidAskRankBoardWidget that receives this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.BidAskRankBoard
{
    [Export(typeof(ViewableModule))]
    public class BidAskRankBoardModule: ViewableModule
    {
        public BidAskRankBoardModule()
        {
        }

        public override ModuleKey key
        {
            get { return InternalKeys.BidAskRankBoard; }
        }
        public override Widget CreateWidget()
        {
            return new BidAskRankBoardWidget(this);
        }
    }
}
