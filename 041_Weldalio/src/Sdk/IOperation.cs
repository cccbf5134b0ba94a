/*
 * Exposes a settable flag telling whether an operation has taken place.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 是否操作了
    /// </summary>
    public interface IOperation
    {
        bool IsOperation
        {
            get;
            set;
        }
    }
}
