/*
 * Forwards clipboard text writes to the SDK CommonHelpers and returns its Task<bool> unawaited, so
 * the caller awaits the result.
 */
using System.Threading.Tasks;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Util;
using SdkCommonHelpers = Weldalio.Sdk.CommonHelpers;

namespace Weldalio.Context.Tools
{
    internal class ClipboardHelper : Singleton<ClipboardHelper>, IClipboardHelper
    {
        public Task<bool> SetClipboardText(string text)
        {
            return SdkCommonHelpers.SetClipboardText(text);
        }
    }
}
