/*
 * Exposes two read-only string keys for field grid layouts, each equal to its own property name.
 */
namespace Weldalio.Core
{
    public static class FieldGridLayoutKeys
    {
        public static string KeZhuan_Bonds
        {
            get;
        } = "KeZhuan_Bonds";

        public static string BeiJing_KeZhuan_Bonds
        {
            get;
        } = "BeiJing_KeZhuan_Bonds";
    }
}
