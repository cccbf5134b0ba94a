using System.Windows.Media;

namespace Weldalio.UI
{
    public class WeldalioPen
    {
        public string Brushkey { get; set; } = Weldalio.UI.BrushKeys.L1;
        public double Thickness { get; set; } = 1;
        public System.Windows.Media.DashStyle dashStyle { get; set; }
        public double Opacity { get; set; } = 1;
        public System.Windows.Media.Pen FormatPen()
        {
            // A supplied SourcePen always wins. The key, thickness, dash and opacity are then
            // ignored.
            if (this.SourcePen == null)
            {
                return UI.Theme.Pens.MakePen(this.Brushkey, this.Thickness, this.Opacity, this.dashStyle);
            }
            else
            {
                return this.SourcePen;
            }
        }
        public WeldalioPen() { }
        public Pen SourcePen { get; set; }
        public WeldalioPen(System.Windows.Media.Pen sourcePen) {
            this.SourcePen = sourcePen;
        }
    }
}
