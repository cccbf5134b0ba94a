/*
 * Fixed string keys for list head schemes. Most values equal the field name, but several differ in
 * case or form, such as ID giving "id", Item giving "item" and SchemeName giving "scheme_name".
 * Callers must use the field, not its name, to get the stored key.
 */
using Weldalio.Util;

namespace Weldalio.Sdk.HeadScheme
{
    /// <summary>
    /// 表头方案字符串常量
    /// </summary>
    public static class ListHeadConstStrings
    {
        /// <summary>
        /// These are static readonly fields, not const, so they cannot be used as switch case
        /// labels or attribute arguments.
        /// </summary>
        public static readonly string Alignment = "Alignment";
        public static readonly string name = "name";
        public static readonly string version = "version";
        public static readonly string ID = "id";
        public static readonly string color = "color";
        public static readonly string scheme = "scheme";
        public static readonly string SchemePreviewState = "SchemePreviewState";
        public static readonly string Item = "item";
        public static readonly string format = "format";
        public static readonly string width = "width";
        public static readonly string IsCompact = "IsCompact";
        public static readonly string WeldalioWidth = "WeldalioWidth";
        public static readonly string Node = "node";
        //追加来源类型存储SourceID SourceType FiledType等
        public static readonly string SourceID = "SourceID";
        public static readonly string SourceType = "SourceType";
        public static readonly string FieldType = "FieldType";
        public static readonly string SchemeName = "scheme_name";
        /// <summary>A board's pinned column count (the plain name, as name and width are).</summary>
        public static readonly string count = "count";

    }
}
