/*
 * Turns a RightStatus into its protocol letter: "B" for Backward, "Q" for Forward, empty for
 * Exclude, and ArgumentException otherwise. A volume flag becomes "V" or empty.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Sdk
{
	class RightConverter
	{
		public static string ToProtocolString(RightStatus rights)
		{
			switch (rights)
			{
			    case RightStatus.Backward:
			        return "B";
			    case RightStatus.Forward:
			        return "Q";
			    case RightStatus.Exclude:
			        return "";
			    default :
                    throw new ArgumentException();
			}
		}

		public static string VolumeToProtocolString(bool is_volume_fuquan)
		{
			if(is_volume_fuquan)
			{
				return "V";
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
