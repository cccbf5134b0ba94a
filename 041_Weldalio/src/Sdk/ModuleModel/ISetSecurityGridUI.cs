using System.Windows.Media;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A grid whose page sets its background, row stripes, header colours and column padding.
    /// </summary>
    public interface ISetSecurityGridUI
    {
        void SetDataGridBackGround(string BackGroundKey);

        void SetAlternativeBackGround(string DefaultBrush, string AlternativeBrush);

        void SetHeaderBackGround(string brushkey, Brush DefaultBrush);

        void SetColumnPadding(double width);
    }
}
