/*
 * Exception type for a failed stock warning setting update; the inner cause defaults to null.
 */
using System;

namespace Domain.Shared.Exceptions
{
    public class StockWarnSettingUpdateFailedException : WeldalioException
    {
        public StockWarnSettingUpdateFailedException(string msg, Exception innerException = null) : base(msg, innerException)
        {
        }
    }
}
