/*
 * Returns warning types for a validated query. The DTO is checked, mapped to a domain request and
 * passed to WarnTypeDomainService.Get, and the resulting entities are mapped to WarnTypeDto, with
 * an empty list when nothing comes back.
 */
namespace Weldalio.UGD.Application.Service
{
    #region

    using Weldalio.UGD.Application.Contracts.Service;

    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using FluentValidation;

    using global::Domain.Shared;

    using Weldalio.UGD.Application.Contracts.Dto.WarnType;
    using Weldalio.UGD.Domain.DomainService;

    #endregion

    /// <summary>
    ///     预警类型
    /// </summary>
    public class WarnTypeApplicationService : IWarnTypeApplicationService, IApplicationService, IScopedService
    {
        #region Fields

        private readonly WarnTypeDomainService domainService;

        private readonly AutoMapper.IMapper Mapper;

        #endregion

        #region Ctor

        ///     <inheritdoc />
        public WarnTypeApplicationService(FluentValidation.IValidator <WarnTypeGetAllDto> getAllValidator,
        WarnTypeDomainService domainService, AutoMapper.IMapper mapper)
        {
            this.domainService = domainService;

            this.Mapper = mapper;

            _getAllValidator = getAllValidator;

        }

        #endregion

        #region Public
        /// <summary>
        /// The field is declared after the constructor but assigned there, and only GetAll uses it.
        /// </summary>
        private readonly FluentValidation.IValidator <WarnTypeGetAllDto> _getAllValidator;
        /// <inheritdoc />
        public async Task <IEnumerable <WarnTypeDto> > GetAll(WarnTypeGetAllDto dto)
        {

            await _getAllValidator.ValidateAndThrowAsync(dto);

            var request = Mapper.Map <Domain.Dto.WarnType.WarnTypeGetRequest>(dto);

            // ConfigureAwait(false) lets the rest of this method continue on any thread instead of
            // the captured context.
            var domains = await this.domainService.Get(request).ConfigureAwait(false);
            
            var result = MapperRange(domains);

            return result;
        }

        private IList <WarnTypeDto> MapperRange(IEnumerable <Domain.Entity.WarnType.WarnType> datas)
        {
            // Null or empty domain results short-circuit to a new empty list, so callers never
            // receive null. Any() and Map each enumerate the source, so a lazy sequence is walked
            // twice.
            if (datas == null || !datas.Any()) return new List <WarnTypeDto>();
            return Mapper.Map <IList <WarnTypeDto>>(datas);
        }

        #endregion
    }
}
