/*
 * Adds trace entries by module, service and error code, optionally with a run time, and returns V3
 * and V2 IP strings.
 */
namespace Weldalio.Context
{
		public interface ITraceIDControl : IWeldalioInterface
		{
				void AddTraceID(string moduleName, int serviceCode, string subName, string errorCode, string logInfo);

				void AddTraceID(string moduleName, int serviceCode, string subName, string errorCode, string logInfo, double runTime);

				string GetV3Ip();

				string GetV2Ip();
		}
}
