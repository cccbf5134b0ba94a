/*
 * Cloud warning reminder modes, numbered explicitly from zero to two.
 */
namespace Weldalio.Sdk.Warn;

public enum CloudWarnSettingType
{
    // 程序运行时提醒
    TriggerNotifyResident = 0,
    // 触发时提醒一次
    TriggerNotifyTemporary = 1,
    // 程序运行时声音提醒
    TriggerNotifySound = 2,
}
