/*
 * Keeps string values in memory under string keys for one browser dispatcher: setValue stores the
 * second cefparams entry under the first and then calls the success callback with 1, while
 * getValue looks up a key and passes the stored value to its success callback.
 */
using System;
using CefSharp;
using System.Collections.Concurrent;

namespace Weldalio.CompositeControl.WebIntegration
{
    public class cache_cef_dispatch : base_cef_dispatch
    {
        private ConcurrentDictionary<String, string> CacheDictionary = new ConcurrentDictionary<string, string>();
        public cache_cef_dispatch(CefWPFBrowser webbrowser) : base(webbrowser)
        {            
        }

        public void setValue(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            dynamic cefparams = cefWebCenter.instance.GetArrayProperty(dic, "cefparams");

            if(cefparams != null)
            {
                // Indexer assignment adds a new key or overwrites an existing one, so a repeated
                // key keeps only its latest value.
                CacheDictionary[cefparams[0]] = cefparams[1];

                if (callback != null && !callback.IsDisposed)
                {                    
                    callback.ExecuteAsync(1);
                }
            }
        }

        public override string name {
            get { return "CefCache"; }
        }

        public async void getValue(dynamic dic = null)
        {
            IJavascriptCallback callback = cefWebCenter.instance.GetCallbackProperty(dic, "success");
            dynamic key = cefWebCenter.instance.getStringProperty(dic, "cefparams");

            // When the key is absent, no callback runs at all.
            if (CacheDictionary.ContainsKey(key))
            {
                if (callback != null && !callback.IsDisposed)
                {
                   await callback.ExecuteAsync(CacheDictionary[key]);
                }
            }
        }
    }
}
