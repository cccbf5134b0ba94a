/*
 * Declares a module that can be serialized as a data contract, reports the trend playback widget
 * key, and builds that widget bound to itself.
 */
using Weldalio.Sdk.Extension;
using System.Runtime.Serialization;


namespace Weldalio.Widgets
{
    [Module(Alias = "走势回放")]
    [DataContract]
    [KnownType(typeof(TrendPlaybackModule))]
    public class TrendPlaybackModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return Weldalio.Sdk.ModuleModel.WidgetKeys.TrendPlayback;
            }
        }


        /// <summary>
        /// Each call returns a new widget that holds a reference to this module.
        /// </summary>
        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new TrendPlaybackWidget(this);
        }
    }
}
