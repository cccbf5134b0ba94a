/*
 * Exception type for a failed enable or disable of a stock warning, with an optional inner cause.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class StockWarnEnableOrDisableFailedException : WeldalioException
    {
        public StockWarnEnableOrDisableFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
