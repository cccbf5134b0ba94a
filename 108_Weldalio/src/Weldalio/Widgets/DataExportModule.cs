/*
 * Hands out one shared DataExportWidget. The first CreateWidget call builds it under a static
 * lock, and every later call, from any module instance, returns that same widget.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class DataExportModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DataExport;
        private static readonly object _createLock = new object();
        private static Widget _instance = null;
        public override Widget CreateWidget()
        {
            lock (_createLock)
                if (_instance == null)
                    _instance = new DataExportWidget(this);
            return _instance;
        }
    }
}
