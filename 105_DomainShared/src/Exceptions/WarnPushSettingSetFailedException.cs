/*
 * Exception type for a failed warning push setting save; it passes message and cause to its base.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class WarnPushSettingSetFailedException : WeldalioException
    {
        public WarnPushSettingSetFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
