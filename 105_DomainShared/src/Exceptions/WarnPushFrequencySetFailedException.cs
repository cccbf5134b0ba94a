/*
 * Exception type for a failed warning push frequency set, with an optional inner cause.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class WarnPushFrequencySetFailedException : WeldalioException
    {
        public WarnPushFrequencySetFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
