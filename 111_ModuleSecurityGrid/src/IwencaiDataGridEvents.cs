/*
 * Declares three grid event delegates; only the header one passes data, an IwencaiField list.
 */
using System.Collections.Generic;
using Weldalio.Sdk;

namespace Module.SecurityGrid
{
    public delegate void IwencaiHeaderEventHandler(List<IwencaiField> HeadChanged);

    public delegate void IwencaiReplyEventHandler();

    public delegate void QuotationReplyEventHandler();
}
