/*
 * Registers push handlers during preprocessing for ids 0 and LOADSTOCKPUSH, each with
 * AppConstants.ConfigValue.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Api.Quotes.OrdersLevel;
using App.Text;

namespace DataProtocolHandlers
{
    class PushHandlerPreprocessor : IPreprocessingOperation
    {
        private const int LOADSTOCKPUSH = 1000;

        public void HandlePreprocessing(string Tag, IBinaryPackClient client)
        {
            // Both conditions must hold: the tag must equal this StringTable entry and the client
            // must be a GmsBinaryPackClient; otherwise the client is left unchanged.
            if (Tag == StringTable.Text320() &&
                client is Weldalio.Core.Protocols.GmsBinaryPackClient gmcpclient)
            {
                gmcpclient.RegisterPushHandler(0, AppConstants.ConfigValue);
                gmcpclient.RegisterPushHandler(LOADSTOCKPUSH, AppConstants.ConfigValue);
            }
        }
    }
}
