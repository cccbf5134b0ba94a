/*
 * Implemented by types that hand out their view through CreateWidget.
 */
using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    public interface IViewable
    {
        Widget CreateWidget();
    }
}
