namespace Weldalio.Context
{
		public enum SecurityCheckResult
		{
				/// <summary>
				/// Success is 0, so a default-initialised value reads as Success.
				/// </summary>
				Success=0,
				Fail=1,
				Error=2,
				/// <summary>
				/// The names the checker's callers give the same results: passed ...
				/// </summary>
				Granted=Success,
				Normal=Success,
				NoPoblem=Success,
				/// <summary>
				/// ... and refused (the text holds words the service does not allow; the caller shows its tip).
				/// </summary>
				HasSensitiveWord=Fail,
				FailWithDefualtKey=Fail
		}
}
