namespace Weldalio.Measurablity
{
    public interface IBratenorControl
    {
        /// <summary>
        /// action_name is params, so any number of names may be passed, including none.
        /// </summary>
        void AddAction(int id, BratenorInputDevice device, BratenorUserInput userInput, BratenorBuryingType buryingType, params string[] action_name);

        void AddShowAction(int id, params string[] action_name);

    }

    /// <summary>
    /// Explicit values fix each member's integer, so reordering or inserting members must keep the
    /// existing numbers.
    /// </summary>
    public enum BratenorBuryingType
    {
        action = 0,
        status = 1,
        show = 2,
        // The draw-line library names these in its own case: Show and Click are show and action
        // (a click is a user action); Empty and BI are named by no file, so they take the next
        // free numbers.
        Show = show,
        Click = action,
        Empty = 3,
        BI = 4
    }

    public enum BratenorInputDevice
    {
        mouse = 0,
        keyborad = 1,
        touch_pad = 2,
        none = 3,
        // The draw-line library's names for the same devices (MouseBtnL: the left mouse button).
        Mouse = mouse,
        MouseBtnL = mouse,
        KeyBoard = keyborad,
        Empty = none
    }

    /// <summary>
    /// Members are numbered explicitly and up_roll and down_roll follow none, so new kinds go at
    /// the end.
    /// </summary>
    public enum BratenorUserInput
    {
        click = 0,
        d_click = 1,
        c_roll = 2,
        roll = 3,
        roll_right = 4,
        extra = 5,
        hover = 6,
        none = 7,
        up_roll = 8,
        down_roll = 9,
        // The draw-line library's names for the same inputs (Single, ButtonClick: a single click).
        Click = click,
        Single = click,
        ButtonClick = click,
        None = none,
        Empty = none
    }

}
