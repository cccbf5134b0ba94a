using System.Windows.Input;
using Weldalio.Sdk;

namespace Flight.Sdk
{
    /// <summary>
    /// The trading side's usage records: each is handed to the product's usage-record client
    /// (<see cref="WeldalioBratenor"/>) as an action under its id and path, as the quote side sends
    /// its own.
    /// </summary>
    public static class BratenorCenter
    {
        public static void SendBratenor(int id, FKeyInput keyInput, FMouseInput mouseInput, params string[] actionNames)
        {
            WeldalioBratenor.Current.SendActionNew(id, ToKeyInput(keyInput), ToMouseInput(keyInput, mouseInput), actionNames);
        }

        /// <summary>The Enter key is recorded as that key; the other inputs press none.</summary>
        private static BratenorKeyInput ToKeyInput(FKeyInput keyInput)
        {
            return keyInput == FKeyInput.ENTER
                ? new BratenorKeyInput { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = Key.Enter }
                : WeldalioBratenor.NoneKey;
        }

        /// <summary>A click or a tick is a left click; the mouse inputs themselves name none.</summary>
        private static BratenorMouseInput ToMouseInput(FKeyInput keyInput, FMouseInput mouseInput)
        {
            return keyInput == FKeyInput.Click || keyInput == FKeyInput.Tick
                ? WeldalioBratenor.LeftButtonDown
                : WeldalioBratenor.NoneMouse;
        }
    }

    /// <summary>The user's input behind a trading usage record (the members its callers name, in name order).</summary>
    public enum FKeyInput
    {
        Click,
        ENTER,
        FKEY_INPUT_SYSTEM_SETTING,
        Tick,
    }

    /// <summary>The mouse input of a trading usage record: none, or not known.</summary>
    public enum FMouseInput
    {
        None,
        FMOUSE_INPUT_UNKNOWED,
    }

    /// <summary>The trading modules a usage record is filed under.</summary>
    public enum BratenorMouldID
    {
        SettingInfo,
    }
}
