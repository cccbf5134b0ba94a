/*
 * Two small data carriers: a pair of today and yesterday dates, and a bag of four untyped object
 * slots that stay null until set.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Runtime.Intrinsics.X86;
using System.Security.Cryptography;

namespace Weldalio.Widgets
{
    public class TodayAndYesterday
    {
        public DateTime Today { get; set; }
        public DateTime Yesterday { get; set; }
    }

    // 我们提供了参数值的 数据结构
    class ParamStruct
    {
        public object obj = null;
        public object obj1 = null;
        public object obj2 = null;
        public object obj3 = null;
    }
}
