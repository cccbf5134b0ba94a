/*
 * Holds named string keys: thirteen in ResponseLookupKeys and two in ExtraLookupKeys. Each is
 * taken from StringTable once, when its class is first initialized.
 */
using App.Text;

namespace App.Parsing
{
    /// <summary>
    /// The fields are static readonly, not const, so their values exist only at run time and cannot
    /// serve as case labels or attribute arguments.
    /// </summary>
    internal static class ResponseLookupKeys
    {
        internal static readonly string KeyOne = StringTable.Text240();
        internal static readonly string KeyTwo = StringTable.Text241();
        internal static readonly string KeyThree = StringTable.Text242();
        internal static readonly string KeyFour = StringTable.Text243();
        internal static readonly string KeyFive = StringTable.Text244();
        internal static readonly string KeySix = StringTable.Text245();
        internal static readonly string KeySeven = StringTable.Text246();
        internal static readonly string KeyEight = StringTable.Text247();
        internal static readonly string KeyNine = StringTable.Text248();
        internal static readonly string KeyTen = StringTable.Text249();
        internal static readonly string KeyEleven = StringTable.Text250();
        internal static readonly string KeyTwelve = StringTable.Text251();
        internal static readonly string KeyThirteen = StringTable.Text252();
    }

    /// <summary>
    /// These two keys are kept apart from the response keys above and are loaded the same way.
    /// </summary>
    internal static class ExtraLookupKeys
    {
        internal static readonly string ExtraKeyOne = StringTable.Text253();
        internal static readonly string ExtraKeyTwo = StringTable.Text254();
    }
}
