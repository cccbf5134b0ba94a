/*
 * One command that opens the system settings view.
 */
namespace Weldalio.Context
{
		public  interface ISystemSettingCommand : IWeldalioInterface
		{
				void OpenSystemSetting();
		}
}
