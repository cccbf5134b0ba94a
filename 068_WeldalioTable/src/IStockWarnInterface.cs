/*
 * Contract for per-security warnings: checking state, opening the warning window, and choosing the
 * bell image. WarnStateChanged reports a security together with its new image type.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Table
{
    public interface IStockWarnInterface
    {
        event Action<Security, ImageType> WarnStateChanged;
        
        void OpenStockWarnWindow(Security security, bool isCreate);
        
        void SetSecurity(Security security);
        
        bool Contains(Security security);
        
        bool NoReadListContains(Security security);
        
        ImageType GetBellType(Security security);
        
        bool IsHasAbleWarn(Security code);
    }
}
