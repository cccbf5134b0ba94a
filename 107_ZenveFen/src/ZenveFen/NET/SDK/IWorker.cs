/*
 * Per-RequestType handler that WorkerFactory routes request bytes to.
 */
using Quotation;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    interface IWorker
    {
        RequestType WorkerType { get; }
        Task<QuotationResponse> DoWork(Google.Protobuf.ByteString byteString);
    }
}
