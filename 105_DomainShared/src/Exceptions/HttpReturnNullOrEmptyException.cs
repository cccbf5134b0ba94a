/*
 * Exception type for an HTTP call that returned null or empty content.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class HttpReturnNullOrEmptyException : WeldalioException
    {
        public HttpReturnNullOrEmptyException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
