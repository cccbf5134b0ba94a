/*
 * Exports the news box through MEF as a ViewableModule keyed by InternalKeys.NewsBox; every
 * CreateWidget call builds a new NewsBoxWidget constructed with this module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json.Linq;

namespace Module.NewsBox
{
    [Export(typeof(ViewableModule))]
    public class NewsBoxModule : ViewableModule
    {
        public NewsBoxModule()
        {
        }

        #region ViewableModule

        public override ModuleKey key
        {
            get { return InternalKeys.NewsBox; }
        }

        public override Widget CreateWidget()
        {
            return new NewsBoxWidget(this);
        }

        #endregion
    }
}
