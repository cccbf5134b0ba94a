/*
 * Exposes InputHelperr.InputCorrect as a singleton IInputHelper, passing input and pattern through
 * unchanged.
 */
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    class MiscInputHelper : Singleton<MiscInputHelper>, IInputHelper
    {
        public string InputCorrect(string input, string pattern)
        {
            return InputHelperr.InputCorrect(input, pattern);
        }
    }
}
