/*
 * Base type for these exceptions; unlike its subclasses, it requires the inner exception argument.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class WeldalioException : Exception
    {
        public WeldalioException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }
}
