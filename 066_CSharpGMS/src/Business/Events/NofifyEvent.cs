/*
 * Declares two callback signatures: one takes connect-message event arguments, the other a
 * received ResponsePack.
 */
using CSharpGMS.Business.Resposne;

namespace CSharpGMS.Business.Events {
    public delegate void ConnectEventNofity(ConnectMessageEventArgs e);

    public delegate void PackReceivedEventHandler(ResponsePack e);
}
