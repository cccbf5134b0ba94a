/*
 * Creates a fresh CustomSchemeHandler for each request, handing every one the same callback plus
 * the identifier of the browser that made the request.
 */
using CefSharp;
using System;


namespace Weldalio.Sdk.WebIntegration
{
    class CustomSchemeHandlerFactory:ISchemeHandlerFactory
    {

        private Func<string, int, string,string> _callback;
        public CustomSchemeHandlerFactory(Func<string, int, string,string> callback)
        {
            _callback = callback;
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            return new CustomSchemeHandler(_callback, browser.Identifier);
        }
    }

}
