/*
 * Abstract base for F10 machine states; each keeps its machine and handles mouse enter, mouse
 * leave and stewing timeout.
 */
namespace Weldalio.DataVisualization.Component
{
    public abstract class State : IState 
    {
        protected IF10Machine IF10Machine;

        public State(IF10Machine machine)
        {
            this.IF10Machine = machine;
        }

        public abstract void MouseEnterView();
        public abstract void MouseLeaveView();
        public abstract void StewingTimeOut();
    }
}
