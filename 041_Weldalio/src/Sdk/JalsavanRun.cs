/*
 * Two Run elements whose text follows a resource key, so it updates when that resource changes;
 * MainPoint also uses the DataRise foreground brush.
 */
using System.Windows;
using System.Windows.Documents;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    public class MainPoint : Run
    {
        public MainPoint(string text_key)
        {
            this.SetResourceReference(Run.TextProperty, text_key);
            this.SetForegroundKey(Weldalio.UI.BrushKeys.DataRise);
        }
    }

    public class NormalRun : Run
    {
        public NormalRun(string text_key)
        {
            this.SetResourceReference(Run.TextProperty, text_key);
        }
    }
}
