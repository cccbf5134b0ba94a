/*
 * Registers the live-view widget under its configuration key and builds a new LiveViewWidget
 * whenever the module is asked for one.
 */
using Weldalio.Sdk.ModuleModel;
namespace Weldalio.Widgets
{
    public class LiveViewModule : ViewableModule
    {
        #region Constructor

        public LiveViewModule()
        {
        }


        #endregion

        #region Public Method

        /// <summary>
        /// 配置文件中的Key
        /// </summary>
        public override string WidgetKey
        {
            get { return WidgetKeys.LiveView; }
        }

        #region overrides

        /// <summary>
        /// 创建Widget
        /// </summary>
        public override Widget CreateWidget()
        {
            // Each call returns a fresh widget; the module keeps no instance.
            return new LiveViewWidget();

        }

        #endregion

        #endregion
    }
}
