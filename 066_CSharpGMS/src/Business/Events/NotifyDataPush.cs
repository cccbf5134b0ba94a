/*
 * Declares a callback signature whose single argument is a ResponsePack.
 */
using CSharpGMS.Business.Resposne;

namespace CSharpGMS.Business.Events {
    public delegate void NotifyDataPush(ResponsePack e);
}
