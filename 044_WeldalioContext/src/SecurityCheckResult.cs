namespace Weldalio.Context
{
		public enum SecurityCheckResult
		{
				/// <summary>
				/// Success is 0, so a default-initialised value reads as Success.
				/// </summary>
				Success=0,
				Fail=1,
				Error=2
		}
}
