/*
 * Result types for service calls: the base holds a success flag and an error message, and the
 * generic subclass adds a Data payload. Success factories set the message to an empty string.
 */
namespace Weldalio.Sdk
{
    public class McpResult
    {
        public bool IsSuccess { get; }
        public string ErrorMessage { get; }
        public McpResult(bool isSuccess, string errorMessage)
        {
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }

        public static McpResult Success()
        {
            return new McpResult(true, string.Empty);
        }

        public static McpResult Failure(string errorMessage)
        {
            // A null message becomes an empty string, so ErrorMessage is non-null on this path.
            return new McpResult(false, errorMessage ?? string.Empty);
        }
    }

    public class McpResult<T> : McpResult
    {
        public T Data { get; }

        public McpResult(bool isSuccess, T data, string errorMessage) : base(isSuccess, errorMessage)
        {
            Data = data;
        }

        public static McpResult<T> Success(T data)
        {
            return new McpResult<T>(true, data, string.Empty);
        }

        /// <summary>
        /// The `new` keyword hides the base Failure so this one returns the generic type; Data is
        /// left at default(T), for example null or 0.
        /// </summary>
        public static new McpResult<T> Failure(string errorMessage)
        {
            return new McpResult<T>(false, default, errorMessage);
        }
    }
}
