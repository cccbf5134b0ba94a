/*
 * Names four ad operation types, numbered zero to three in declaration order.
 */
namespace Weldalio.Sdk
{
    /// <summary>
    /// 广告操作类型
    /// </summary>
    public enum AdOperationType
    {
        qhtprowenzi,
        qhtprotuichu,
        qhtprodenglu,
        qhtprojiaoyidengluwenzi

    }
}
