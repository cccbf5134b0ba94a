/*
 * Abstract base for states that react to mouse enter, mouse leave and a stewing timeout, each
 * keeping the machine it was built with.
 */
using System.Timers;

//状态基类
namespace Weldalio.Widgets {
    public abstract class State: IState {
        protected IF10Machine IF10Machine;

        public abstract void MouseEnterView();

        public abstract void MouseLeaveView();

        public abstract void StewingTimeOut();

        public State(IF10Machine machine) {
            IF10Machine = machine;
        }
    }

}
