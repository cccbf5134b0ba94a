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
        show = 2
    }

    public enum BratenorInputDevice
    {
        mouse = 0,
        keyborad = 1,
        touch_pad = 2,
        none = 3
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
        down_roll = 9
    }

}
