/*
 * Three raise and fall modes; HkRed is the default value 0.
 */
namespace Weldalio.Context.Misc
{
		public enum RaiseFallMode
		{
				HkRed,
				HkGreen,
				Jlse
		}
}
