/*
 * String constants: a trade operation key and two user-group names, Default and Test.
 */
using System;

namespace Weldalio.Common
{
    /// <summary>
    /// 交易操作类型
    /// </summary>
    public static class Operation
    {
        public const String SuperTrans = "supertrans";

        public const string DefaultUserGroup = "Default";

        public const string TestUserGroup = "Test";
    }
}
