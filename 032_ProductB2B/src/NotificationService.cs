/*
 * Names the string markers and lengths of the push packet format. BodyReplyCallBack compares the
 * two bytes at offset 2 of a packet with PUSH_BODY_TYPE_PM, and each property returns a fixed
 * value.
 */
using Weldalio.Sdk;

namespace Product.B2B {
		public class NotificationService {
				public static string PUSH_HEADER_FLAG {
						get { return "FFFF"; }
				}

				public static string PUSH_BODY_START {
						get { return "BS"; }
				}

				public static string PUSH_BODY_END {
						get { return "BE"; }
				}

				public static string PUSH_BODY_TYPE_PM {
						get { return "PM"; }
				}

				public static string PUSH_BODY_TYPE_RL {
						get { return "RL"; }
				}

				public static string PUSH_BODY_TYPE_BT {
						get { return "BT"; }
				}

				public static string PUSH_BODY_TYPE_RY {
						get { return "RY"; }
				}

				public static int PacketHeaderLength {
						get => 8;
				}

				public static int PacketFlagLength {
						get => 4;
				}
		}
}
