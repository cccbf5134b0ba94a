/*
 * Tooltip content control whose bindings read from the MouseHoverTooTipViewModel passed to its
 * constructor.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.DataVisualization.Component
{
    public partial class MouseHoverToolTipControl
    {
        public MouseHoverToolTipControl(MouseHoverTooTipViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
