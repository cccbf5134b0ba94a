/*
 * Lists three ArrowRadioButton kinds, numbered 0 to 2: Left, Middel and Right.
 */
namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ArrowRadioButton控件类型
    /// </summary>
    public enum ArrowRadioButtonType
    {
        Left,
        Middel,
        Right
    }
}
