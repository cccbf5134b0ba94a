using System.Windows.Controls;

namespace Weldalio.Widgets.SecurityHeader;

/// <summary>
/// Interaction logic for L2ActivationTriangle.xaml
/// </summary>
public partial class L2ActivationTriangle : UserControl
{
    /// <summary>
    /// Content comes from the XAML file.
    /// </summary>
    public L2ActivationTriangle()
    {
        InitializeComponent();
    }
}
