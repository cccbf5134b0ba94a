/*
 * Exception type for a failed stock warning setting add, wrapping an optional cause.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class StockWarnSettingAddFailedException : WeldalioException
    {
        public StockWarnSettingAddFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
