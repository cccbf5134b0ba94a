/*
 * Holds two groups of fixed strings, each field filled once from its own method in
 * App.Text.StringTable, so callers read stored values instead of calling the table each time.
 * ConfigStrings is static and is used only through its fields; UiStrings can be constructed, but
 * every field is static, so an instance holds no data of its own.
 */
namespace App.Parsing
{
    using App.Text;

    /// <summary>
    /// A static class cannot be instantiated, and the runtime runs its 29 initializers in textual
    /// order, from Key01 onward, no later than the first read of any field.
    /// </summary>
    internal static class ConfigStrings
    {
        /// <summary>
        /// Key numbers do not match table numbers. Most keys take consecutive methods from Text255
        /// to Text278. Key02, Key11, Key15, Key19 and Key24 instead take Text85, Text86, Text102,
        /// Text87 and Text89, so keep each pairing exactly as written.
        /// </summary>
        internal static readonly string Key01 = App.Text.StringTable.Text255();
        internal static readonly string Key02 = App.Text.StringTable.Text85();
        internal static readonly string Key03 = App.Text.StringTable.Text256();
        internal static readonly string Key04 = App.Text.StringTable.Text257();
        internal static readonly string Key05 = App.Text.StringTable.Text258();
        internal static readonly string Key06 = App.Text.StringTable.Text259();
        internal static readonly string Key07 = App.Text.StringTable.Text260();
        internal static readonly string Key08 = App.Text.StringTable.Text261();
        internal static readonly string Key09 = App.Text.StringTable.Text262();
        internal static readonly string Key10 = App.Text.StringTable.Text263();
        internal static readonly string Key11 = App.Text.StringTable.Text86();
        internal static readonly string Key12 = App.Text.StringTable.Text264();
        internal static readonly string Key13 = App.Text.StringTable.Text265();
        internal static readonly string Key14 = App.Text.StringTable.Text266();
        internal static readonly string Key15 = App.Text.StringTable.Text102();
        internal static readonly string Key16 = App.Text.StringTable.Text267();
        internal static readonly string Key17 = App.Text.StringTable.Text268();
        internal static readonly string Key18 = App.Text.StringTable.Text269();
        internal static readonly string Key19 = App.Text.StringTable.Text87();
        internal static readonly string Key20 = App.Text.StringTable.Text270();
        internal static readonly string Key21 = App.Text.StringTable.Text271();
        internal static readonly string Key22 = App.Text.StringTable.Text272();
        internal static readonly string Key23 = App.Text.StringTable.Text273();
        internal static readonly string Key24 = App.Text.StringTable.Text89();
        internal static readonly string Key25 = App.Text.StringTable.Text274();
        internal static readonly string Key26 = App.Text.StringTable.Text275();
        internal static readonly string Key27 = App.Text.StringTable.Text276();
        internal static readonly string Key28 = App.Text.StringTable.Text277();
        internal static readonly string Key29 = App.Text.StringTable.Text278();
    }

    /// <summary>
    /// Unlike ConfigStrings, this class is not static and its fields are public.
    /// </summary>
    internal class UiStrings
    {
        public UiStrings() { }

        /// <summary>
        /// The twenty fields map in order to Text279 through Text298 with no gaps, so TextNN reads
        /// table method 278 + NN; for example, Text05 reads Text283.
        /// </summary>
        public static readonly string Text01 = App.Text.StringTable.Text279();
        public static readonly string Text02 = App.Text.StringTable.Text280();
        public static readonly string Text03 = App.Text.StringTable.Text281();
        public static readonly string Text04 = App.Text.StringTable.Text282();
        public static readonly string Text05 = App.Text.StringTable.Text283();
        public static readonly string Text06 = App.Text.StringTable.Text284();
        public static readonly string Text07 = App.Text.StringTable.Text285();
        public static readonly string Text08 = App.Text.StringTable.Text286();
        public static readonly string Text09 = App.Text.StringTable.Text287();
        public static readonly string Text10 = App.Text.StringTable.Text288();
        public static readonly string Text11 = App.Text.StringTable.Text289();
        public static readonly string Text12 = App.Text.StringTable.Text290();
        public static readonly string Text13 = App.Text.StringTable.Text291();
        public static readonly string Text14 = App.Text.StringTable.Text292();
        public static readonly string Text15 = App.Text.StringTable.Text293();
        public static readonly string Text16 = App.Text.StringTable.Text294();
        public static readonly string Text17 = App.Text.StringTable.Text295();
        public static readonly string Text18 = App.Text.StringTable.Text296();
        public static readonly string Text19 = App.Text.StringTable.Text297();
        public static readonly string Text20 = App.Text.StringTable.Text298();
    }
}
