/*
 * Registers a viewable module with MEF under the ViewableModule contract. It reports the
 * SecurityBelongs key and builds a SecurityBelongsWidget that holds this module as its parent.
 */
using System.ComponentModel.Composition;

using Weldalio.Sdk.ModuleModel;

namespace Module.SecurityBelongs
{
    [Export(typeof(ViewableModule))]
    public class SecurityBelongsModule : ViewableModule
    {
        public override ModuleKey key
       {
           get
           {
               return InternalKeys.SecurityBelongs;
           }
       }

       public override Widget CreateWidget()
       {
           return new SecurityBelongsWidget(this);
       }
    }
}
