/*
 * Sets a security's belonging blocks and opens the belonging window for a security.
 */
using Weldalio.Core;

namespace Weldalio.Context.Misc
{
		public interface IBelongBlock : IWeldalioInterface
		{
				void SetBelongs(Security security);
				void OpenBelongWindow(string securityName, Security security, bool isExposed);
		}
}
