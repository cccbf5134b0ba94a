/*
 * Maps RightStatus values and a volume flag to the short strings used in protocol requests.
 */
using System;

namespace Weldalio.Core
{
    public class RightConverter
    {
        public static string ToProtocolString(RightStatus rights)
        {
            switch (rights)
            {
                case RightStatus.FrontRights: return "B";
                case RightStatus.BackRights: return "Q";
                case RightStatus.NoRights: return "";
                // Any other value, such as an integer cast to RightStatus that names no member,
                // throws ArgumentException.
                default: throw new ArgumentException();
            }
        }

        public static string VolumeToProtocolString(bool is_volume_fuquan)
        {
            if (is_volume_fuquan)
            {
                return "V";
            }
            // A false flag adds nothing to the request string.
            return string.Empty;
        }
    }
}
