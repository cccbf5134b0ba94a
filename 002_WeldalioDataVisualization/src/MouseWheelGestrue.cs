using System.Windows.Input;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A gesture of one turn of the mouse wheel in one direction, so that the chart's wheel
    /// commands can be bound like key gestures (a MouseGesture knows only the wheel click).
    /// </summary>
    public class MouseWheelGestrue : InputGesture
    {
        public MouseWheelGestrue(MouseWheelDirection direction)
        {
            Direction = direction;
        }

        public MouseWheelDirection Direction { get; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            return inputEventArgs is MouseWheelEventArgs wheel
                && (Direction == MouseWheelDirection.Up ? wheel.Delta > 0 : wheel.Delta < 0);
        }
    }
}
