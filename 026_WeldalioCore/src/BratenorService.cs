using System;

namespace Weldalio.Core
{
    /// <summary>
    /// The usage-report service that the old SDK's Bratenor finds through DataService.FindService:
    /// it reports only while the data center allows reports and the product's special config does
    /// not turn them off (the same switches WeldalioBratenor reads), pushes each report line to the
    /// data center's report address, and gives the server time as Unix seconds. The product starts
    /// it with the other services in ModuleHost.RunProduct.
    /// </summary>
    public class BratenorService
    {
        public bool IsEnabled()
        {
            return Weldalio.Core.DataCenter.Current.BratenorEnabled
                && !Weldalio.Sdk.Helpers.GetSpecialConfig(Weldalio.Sdk.Functions.Disable_Send_Weldalio_Bratenor_Action, false);
        }

        /// <summary>A "c=" report line; rightnow sends the batch at once.</summary>
        public async void PushC10(string value, bool rightnow)
        {
            await Weldalio.Core.DataCenter.Current.PushBratenor(value, rightnow);
        }

        /// <summary>
        /// The sign-in pack that a quote session sends first: the signed-in user's login body (the token's
        /// auth pack bytes) behind a plain pack head, as the main session's client sends it; empty before
        /// a login.
        /// </summary>
        public byte[] GetAuthString()
        {
            var token = Weldalio.Sdk.NewProtocol.CurrentToken;
            if (token == null)
            {
                return new byte[0];
            }
            var pack = new Weldalio.Core.Protocols.BinaryPack();
            pack.FillBody(token.GetAuthPackBytes(token));
            return pack.FullBytes;
        }

        /// <summary>The main session's server time (the local time before a login), in Unix seconds.</summary>
        public long GetServerTime()
        {
            return Weldalio.Sdk.Misc.converter.to_timestamp(Weldalio.Core.DataCenter.Current.ServerTimeV2);
        }
    }
}
