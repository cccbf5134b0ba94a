/*
 * Exposes the current user's id, names, avatar, directory and auth key, passport and session, each
 * possibly null, with events raised when login state or the passport changes.
 */
#nullable enable
using Weldalio.Core.Interfaces.Auth;

namespace Weldalio.Context
{
		public interface IUserInfo : IWeldalioInterface
		{
				string? UserId { get; }
				string? UserName { get; }
				string? UserAccount { get; }
				string? AvatarUri { get; }

				string? UserDirectory { get; }

				IAuthPublicKey? PublicKey { get; }

				IAuthPassport? Passport { get;  }

				IAuthSession? Session { get;  }

				event System.Action? LoginStateChanged;

				event System.Action? PassportChanged;
		}
}
#nullable restore
