/*
 * Exposes a dispatch named EscReceipt whose report method reads optional declined, sequence and
 * capturedAt fields from a dictionary-like argument. It records them, together with the current
 * navigation generation, through CefHooks.RecordEscReceipt. Nothing is recorded when the argument
 * is null or when IsManagedPrimary is false.
 */
using System;

namespace Weldalio.Sdk.WebIntegration
{
    internal class EscReceiptDispatch : base_cef_dispatch
    {
        public EscReceiptDispatch(CefWinformBrowser webbrowser) : base(webbrowser)
        {
        }

        public override string name => "EscReceipt";

        public void report(dynamic dic = null)
        {
            if (dic == null)
            {
                return;
            }

            if (!Weldalio.Sdk.ModuleModel.LumiPrimary.CefHooks.IsManagedPrimary)
            {
                return;
            }

            // These defaults stay when the argument is not an IDictionary or lacks a key: declined
            // true, sequence and capture time zero.
            bool declined = true;
            int receiptSequence = 0;
            long capturedAtMs = 0;

            var idict = dic as System.Collections.Generic.IDictionary<string, object>;
            if (idict != null)
            {
                if (idict.TryGetValue("declined", out var v))
                {
                    // A null declined value counts as declined; any other value goes through
                    // Convert.ToBoolean.
                    declined = v == null ? true : Convert.ToBoolean(v);
                }
                if (idict.TryGetValue("sequence", out var s))
                {
                    // Values are turned into strings and then parsed, and a failed parse leaves
                    // zero, so "abc" gives sequence 0.
                    int.TryParse(Convert.ToString(s), out receiptSequence);
                }
                if (idict.TryGetValue("capturedAt", out var t))
                {
                    long.TryParse(Convert.ToString(t), out capturedAtMs);
                }
            }

            // A missing navigation state or generation becomes an empty string.
            string navigationGeneration = Weldalio.Sdk.ModuleModel.PipeServiceHost.Instance
                .NavigationState?.Generation ?? string.Empty;

            Weldalio.Sdk.ModuleModel.LumiPrimary.CefHooks.RecordEscReceipt(
                navigationGeneration, receiptSequence, capturedAtMs, declined);
        }
    }
}
