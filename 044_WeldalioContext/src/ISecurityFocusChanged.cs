/*
 * Announces which securities have focus and keeps the current focused set readable.
 */
using System;
using System.Collections.Generic;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    public interface ISecurityFocusChanged
    {
        event Action<IReadOnlyCollection<Security>> SecurityFocusChanged;

        IReadOnlyCollection<Security> FocusedSecurities { get; }
    }
}
