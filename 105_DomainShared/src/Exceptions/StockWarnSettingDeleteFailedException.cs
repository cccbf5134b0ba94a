/*
 * Exception type for a failed stock warning setting delete, catchable as WeldalioException.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class StockWarnSettingDeleteFailedException : WeldalioException
    {
        public StockWarnSettingDeleteFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
