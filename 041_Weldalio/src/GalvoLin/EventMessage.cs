/*
 * Message kinds; MouseOn, value 0, is the only one defined.
 */
using Weldalio.Core;
namespace GalvoLin
{
	public enum EventMessage
	{
		MouseOn
	}
}
