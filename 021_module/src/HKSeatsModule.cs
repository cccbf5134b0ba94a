using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace module
{
    /// <summary>
    /// The broker-seats module that InternalKeys.HkSeats names (085's info board and the Hong Kong
    /// pages look it up by that key); each widget it creates gets this module as parent.
    /// </summary>
    [Export(typeof(ViewableModule))]
    public class HKSeatsModule : ViewableModule
    {
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.HkSeats;
            }
        }

        public override Widget CreateWidget()
        {
            return new HKSeatsWidget(this);
        }
    }
}
