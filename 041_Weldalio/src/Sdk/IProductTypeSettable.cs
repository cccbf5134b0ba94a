/*
 * Obsolete contract letting callers read and assign an object's current product type.
 */
using System;

namespace Weldalio.Sdk
{
    [Obsolete("该接口的设计有问题，不应该把产品的逻辑引入sdk和widget，应该抽象出类的配置")]
    public interface IProductTypeSettable
    {
        ProductTypes CurProductType { get; set; }
    }
}
