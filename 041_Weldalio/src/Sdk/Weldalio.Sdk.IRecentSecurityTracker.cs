/*
 * List of recently focused securities with push, pop by security, clear and a read-only view of
 * all entries.
 */
using Weldalio.Context;
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface IRecentSecurityTracker : IWeldalioInterface
    {
        void PushTop();
        void Push(RecentSecurityFocus item);
        bool Pop(Security code);
        void Clear();
        IReadOnlyList<RecentSecurityFocus> GetAll();
    }
}
