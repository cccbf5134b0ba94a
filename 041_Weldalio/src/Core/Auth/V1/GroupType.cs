/*
 * Defines two group kinds, GroupV2 and GroupV3, with the values zero and one.
 */
namespace Weldalio.Core.Auth.V1
{
    public enum GroupType
    {
        GroupV2,
        GroupV3,
    }
}
