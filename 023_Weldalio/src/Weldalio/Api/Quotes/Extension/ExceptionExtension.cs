/*
 * Turns an exception into text naming the calling member, its message and, after a newline, its
 * stack trace.
 */
using System;
using System.Runtime.CompilerServices;

namespace Weldalio.Api.Quotes.Extension
{
    public static class ExceptionExtension
    {
        public static String GetMessageAndStackTrace(this System.Exception ex, [CallerMemberName] String mothod = "") => $"At {mothod} the Message:{ex.Message}\nStackTrace{ex.StackTrace}";

    }
}
