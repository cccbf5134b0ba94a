/*
 * Callback signature carrying an indicator's checked flag, code, name and isMain flag.
 */
#region usings


#endregion

namespace Weldalio.Sdk
{
    public delegate void IndicatorSelectionChanged(bool IsChecked, string indicator, string Name, bool isMain);
}
