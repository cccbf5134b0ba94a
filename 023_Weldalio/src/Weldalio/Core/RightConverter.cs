/*
 * Converts rights-adjustment settings into the strings the protocol expects. One method is an
 * extension on RightStatus, and the other maps a volume flag.
 */
using System;
using App.Text;

namespace Weldalio.Core
{
    /// <summary>
    /// 股票首标为字母时对应各复权方式的协议
    /// </summary>
    public static class RightConverter
    {
        /// <summary>
        /// 复权标记转协议字符串
        /// </summary>
        public static string ToProtocolString(this RightStatus rights)
        {
            // Only AfterRight, BeforeRight and NoRight are mapped. Any other value throws
            // ArgumentException, including Exclude, which is RightArgs' default status.
            switch (rights)
            {
                case RightStatus.AfterRight:
                    {
                        return StringTable.Text378();
                    }
                case RightStatus.BeforeRight:
                    {
                        return StringTable.Text379(); 
                    }
                case RightStatus.NoRight:
                    {
                        return StringTable.Text64();
                    }
                default:
                    {
                        throw new ArgumentException();
                    }
            }
        }


        /// <summary>
        /// 是否等比还原（除权）
        /// </summary>
        public static string VolumeToProtocolString(bool is_volume_fuquan)
        {
            // False yields an empty string, which means no volume parameter is added.
            if (is_volume_fuquan == true)
                return StringTable.Text380(); // 除权
            else
                return string.Empty; // 不复权
        }
    }
}
