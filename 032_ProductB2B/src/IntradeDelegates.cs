/*
 * Void callback types for a trade request, a trade response, and a push job together with its
 * response.
 */
namespace Product.B2B
{
    public delegate void IntradeRequestedEventHandler(IntradeRequest data_request);

    public delegate void IntradeResponsedEventHandler(IntradeResponse data_response);

    public delegate void PushedEventHandler(IntradeDataPushJob pushJob, IntradeResponse data_response);
}
