using Weldalio.PPC;
using Weldalio.Sdk.Interface;

namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>
        /// The cloud copy of the favourites' column schemes (header groups); a product may put its
        /// own in place.
        /// </summary>
        public static IFavoriteHeaderSync GroupHeader { get; set; } = new FavoriteHeaderSyncImpl();

        /// <summary>
        /// This client as the push channel knows it: the uploads carry its device id, so the push
        /// of a change this client made is dropped when it comes back.
        /// </summary>
        public static PPCInitInfo GMSInitInfo => PersonalizedPushChannel.Instance.InitInfo;
    }
}
