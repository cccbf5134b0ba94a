/*
 * Exports the rank board module through MEF under the ViewableModule contract, returning its fixed
 * key and a new BidAskRankBoardWidget for each CreateWidget call.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.BidAskRankBoard
{
    [Export(typeof(ViewableModule))]

    public class BidAskRankBoardModule : ViewableModule
    {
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
