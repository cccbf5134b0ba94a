/*
 * Shared string constants: the supertrans key plus the default and test user-group names.
 */
using System;

namespace Weldalio.Sdk
{
    public static class Operation
    {
        public const String SuperTrans = "supertrans";
        public const string DefaultUserGroup = "Default";
        public const string TestUserGroup = "Test";
    }
}
