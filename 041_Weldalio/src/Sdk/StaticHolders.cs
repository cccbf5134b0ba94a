/*
 * Holds process-wide public static fields: a B2B notification callback, a level-2 full handler and
 * a form-list flag.
 */
using System;

namespace Weldalio.Sdk
{
    public static class B2BHelps
    {
        /// <summary>
        /// These are mutable public fields, null until some code assigns them, so a caller should
        /// check for null before invoking one.
        /// </summary>
        public static Action<object, NotifyIncomeArgs> B2BNotifyRceive;
    }

    public static class ChinaMarketL2FullHelp
    {
        public static ChinaMarketL2FullHandler ChinaMarketL2Full;
    }

    public static class FocusState
    {
        public static bool is_form_list;
    }
}
