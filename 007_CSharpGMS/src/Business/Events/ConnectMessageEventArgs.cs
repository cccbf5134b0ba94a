/*
 * Carries a session event code and message text for connection notifications.
 */
using CSharpGMS.Business.Session.Enum;
using System;

namespace CSharpGMS.Business.Events;

public class ConnectMessageEventArgs:EventArgs
{
    public SessoionEvent Code { get; set; }

    public string Message { get; set; }

}
