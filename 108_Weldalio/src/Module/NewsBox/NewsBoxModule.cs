/*
 * Registers the news box as a viewable module through a MEF export; its key is
 * InternalKeys.NewsBox, and each CreateWidget call returns a new NewsBoxWidget bound to this
 * module.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;

namespace Module.NewsBox
{
    [System.ComponentModel.Composition.Export(typeof(ViewableModule))]
    public class NewsBoxModule : ViewableModule
    {
        public NewsBoxModule() { }

        public override ModuleKey key => InternalKeys.NewsBox;

        public override Widget CreateWidget()
        {
            return new NewsBoxWidget(this);
        }
    }
}
