/*
 * Exception type for a failed HTTP call, catchable through its WeldalioException base.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class HttpReturnFailedException : WeldalioException
    {
        public HttpReturnFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
