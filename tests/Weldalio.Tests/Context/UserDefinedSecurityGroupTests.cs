using System;
using System.Collections.Generic;
using System.Reflection;
using Weldalio.Context;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The security group of the user's own lists (recent, self blocks, special attention,
    /// strategy blocks): it reads the list afresh on each question. The group and its delegate are
    /// internal to the library, so they are made by reflection.
    /// </summary>
    public class UserDefinedSecurityGroupTests
    {
        private static IReadOnlySecurityGroup Group(Func<List<Security>> list)
        {
            var assembly = typeof(IReadOnlySecurityGroup).Assembly;
            var funcType = assembly.GetType("Weldalio.Context.GetSecuritiesFunc");
            var group = assembly.GetType("Weldalio.Context.UserDefinedSecurityGroup");
            var func = list == null ? null : Delegate.CreateDelegate(funcType, list.Target, list.Method);
            return (IReadOnlySecurityGroup)Activator.CreateInstance(group, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { func }, null);
        }

        [Fact]
        public void FollowsTheLiveListAndFindsBySecurityNumber()
        {
            var list = new List<Security> { new Security("USHA600000") };
            var group = Group(() => list);
            var pingan = new Security("USZA000001");

            Assert.False(group.Contains(pingan));
            list.Add(pingan);
            Assert.True(group.Contains(pingan));
            Assert.Equal(2, group.Count);
            Assert.True(group.TryGetSecurity(1, out var found));
            Assert.Equal(pingan, found);
            Assert.False(group.TryGetSecurity(2, out _));
        }

        [Fact]
        public void NoListMeansNothingContained()
        {
            var group = Group(() => null);

            Assert.False(group.Contains(new Security("USHA600000")));
            Assert.Equal(0, group.Count);
            Assert.False(group.TryGetSecurity(600000, out _));
        }
    }
}
