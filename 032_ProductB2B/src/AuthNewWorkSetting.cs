/*
 * Connects a network-setting widget to B2BSpeedAuthEndPoint for one ywlb value. SetWidgetSetting
 * gives the widget that ywlb's endpoints and saved choice, then subscribes two static handlers.
 * The widget raises SpeedAuthPoint to get a timing label for an endpoint, probed with a
 * half-second limit, and raises SaveChoosedAuthPoint to store a chosen endpoint back under a ywlb.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Abstractions;


namespace Product.B2B
{
    internal static class AuthNewWorkSetting
    {
        public static void SetWidgetSetting(Widget widget, int ywlb)
        {
            if (!(widget is IB2BAuthNetWorkSetting))
            {
                return;
            }

            var endPoints = B2BSpeedAuthEndPoint.GetYwlbIPEndPoints(ywlb).Select(it => it.IPEndPoint);
            var chooseEndPoint = B2BSpeedAuthEndPoint.GetChooseAuthEndPoint(ywlb);

            (widget as IB2BAuthNetWorkSetting).CurrentYwlbType = ywlb;
            (widget as IB2BAuthNetWorkSetting).SetAuthEndPoints(endPoints);
            (widget as IB2BAuthNetWorkSetting).SetChoosedAuthEndPoints(chooseEndPoint?.IPEndPoint);
            (widget as IB2BAuthNetWorkSetting).SpeedAuthPoint += NetworkSettingElements_SpeedAuthPoint;
            (widget as IB2BAuthNetWorkSetting).SaveChoosedAuthPoint += NetworkSettingElements_SaveChoosedAuthPoint;
        }

        private static void NetworkSettingElements_SaveChoosedAuthPoint(IPEndPoint endPoint, int ywlb)
        {
            B2BSpeedAuthEndPoint.SetChooseAuthEndPoint(endPoint, ywlb);
        }

        private static async Task<string> NetworkSettingElements_SpeedAuthPoint(IPEndPoint endPoint)
        {
            var speedTime = await HcryptEncryptSocket.StartSpeedAsyncTask(endPoint, TimeSpan.FromSeconds(0.5));
            if (speedTime != TimeSpan.MaxValue)
            {
                // Example: a 123.7 ms reply is truncated by the cast to "(123ms)";
                // TimeSpan.MaxValue means no reply and gives the no-response text instead.
                return $"({(ulong)speedTime.TotalMilliseconds}ms)";
            }
            return "未响应";
        }
    }
}
