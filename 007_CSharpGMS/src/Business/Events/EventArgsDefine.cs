/*
 * Declares the callback signatures for connection events, server pushes and received response
 * packs.
 */
namespace CSharpGMS.Business.Events;

public delegate void ConnectEventNofity(ConnectMessageEventArgs e);
public delegate void NotifyDataPush(Resposne.ResponsePack e);
public delegate void PackReceivedEventHandler(Resposne.ResponsePack e);
