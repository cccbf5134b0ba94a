/*
 * Windows key and edit-control message numbers used for key-sprite input. VK_NUMPAD0 to VK_NUMPAD9
 * form a run of ten codes, so a code minus VK_NUMPAD0 gives the digit: 0x65 − 0x60 = 5.
 */
namespace Product.B2B
{
    /// <summary>
    /// 键盘精灵相关的Windows消息与按键常量
    /// </summary>
    internal static class IntradeKeySpriteConst
    {
        internal const int VK_NUMPAD0 = 0x60;
        internal const int VK_NUMPAD9 = 0x69;
        internal const int VK_DECIMAL = 0x6E;
        internal const int WM_KEYDOWN = 0x100;
        internal const int WM_SYSKEYDOWN = 0x104;
        internal const int EM_GETSEL = 0xB0;
        internal const int WM_GETTEXT = 0x0D;
        internal const int WM_GETTEXTLENGTH = 0x0E;
    }
}
