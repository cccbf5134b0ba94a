/*
 * Fetches a market's warning categories, each carrying its conditions, with a GET to the remote
 * API. It validates the status and returns an empty list in place of null or an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.UGD.Domain.Dto.WarnType;
using Weldalio.UGD.Domain.Entity.WarnType;
using Domain.Shared;
using Domain.Shared.Const;
using Weldalio.UGD.Domain.Dto;

namespace Weldalio.UGD.Domain.DomainService
{
    public class WarnTypeDomainService : IDomainService, IScopedService
    {
        private readonly IHttpRepository httpRepository;

        public WarnTypeDomainService(IHttpRepository repository)
        {
            httpRepository = repository;
        }

        public async Task<IEnumerable<WarnType>> Get(WarnTypeGetRequest request)
        {
            // Overwrites any Channel the caller set with the configured one, changing the request
            // object in place.
            request.Channel = Configs.WarnChannel;
            var endpoint = Configs.WarnApiKeyGetWarnType.GetWarnUrl();
            var response = await httpRepository.Get<WarnTypeGetRequest, WarnResponse<IEnumerable<WarnType>>> (request,endpoint);
            response.IsValid();
            if (response.Data == null || !response.Data.Any())
            {
                return new List<WarnType>();
            }
            return response.Data;
        }
    }
}
