/*
 * Provides two static string markers that are told apart by null: _safe_true refers to
 * dummy_string and _safe_false is null.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace msclr {
    internal struct _detail_class
    {
      public static string _safe_true=dummy_struct.dummy_string, _safe_false=null;

      public struct dummy_struct
      {
        public static readonly string dummy_string="";
      }
    }
}//msclr
