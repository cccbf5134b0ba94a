/*
 * Classifies an index kind: Unknow, System or Diy, each with a Main variant.
 */
namespace Weldalio.Sdk
{
    public enum IndexType
    {
        Unknow,
        System,
        SystemMain,
        Diy,
        DiyMain,
    }
}
