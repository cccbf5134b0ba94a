/*
 * Response read from and exported to binary packs, flagged as bad, push or timed out, linked to
 * its request, and viewable as changed quote fields per security or as text.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Protocols
{
    public interface IDataResponse
    {
        Dictionary<Security, List<QuoteField>> AsPushChanged();

        DataRequest Request { get; set; }

        bool IsBad { get; }

        int InstanceID { get; set; }

        void FromBinaryPack(IBinaryPack binary_pack);

        IBinaryPack ExportBinaryPack();

        bool IsPushResponse { get; }

        bool IsTimeOutResponse { get; set; }

        string AsString();
    }
}
