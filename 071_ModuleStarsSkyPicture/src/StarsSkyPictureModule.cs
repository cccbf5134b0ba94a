/*
 * Exports a MEF viewable module whose key is the star-sky picture key and which creates a
 * StarsSkyPictureWidget bound to itself.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;

namespace Module.StarsSkyPicture
{
    [Export(typeof (ViewableModule))]
    public class StarsSkyPictureModule : ViewableModule
    {
        #region Overrides
        public override ModuleKey key
        {
            get { return InternalKeys.StarsSkyPicture; }
        }
        public override Widget CreateWidget() { return new StarsSkyPictureWidget(this); }

        #endregion
    }
}
