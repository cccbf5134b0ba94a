using System;
using Weldalio.Util;

namespace Weldalio.PPC
{
    /// <summary>
    /// The push channel's log: a push that cannot be parsed is dropped and its exception written
    /// to the quote area of the application log.
    /// </summary>
    public static class PersonalizedLogHelper
    {
        public static void ExceptionErrorLog(Exception ex) => LogHelper.Quote.LogError($"[PPC] {ex}");
    }
}
