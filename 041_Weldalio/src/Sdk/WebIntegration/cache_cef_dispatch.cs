using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// The "CefCache" object of a CefWinformBrowser page: a key/value store that lives as long as the
    /// page's browser (as 016's for the WPF browser). setValue takes cefparams [key, value]; getValue
    /// answers the key's value and does not answer an unknown key.
    /// </summary>
    public class cache_cef_dispatch : base_cef_dispatch
    {
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public cache_cef_dispatch(CefWinformBrowser webbrowser) : base(webbrowser) { }

        public override string name => "CefCache";

        public void setValue(dynamic dic = null)
        {
            List<object> cefparams = cefWebCenter.instance.getArrayProperty(dic, "cefparams");
            if (cefparams != null && cefparams.Count > 1)
            {
                _values[cefparams[0]?.ToString() ?? string.Empty] = cefparams[1]?.ToString();
                cefWebCenter.CallSuccess(dic, 1);
            }
        }

        public void getValue(dynamic dic = null)
        {
            string key = cefWebCenter.instance.getStringProperty(dic, "cefparams");
            if (_values.TryGetValue(key, out string value))
            {
                cefWebCenter.CallSuccess(dic, value);
            }
        }
    }
}
