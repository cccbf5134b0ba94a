/*
 * Validates incoming stock-warning DTOs, maps them with AutoMapper to domain request types, and
 * hands them to the stock-warn domain service, mapping any result back for the caller.
 * AddOrUpdate, DeleteBatch, Get and GetDefaultValue each run their FluentValidation validator
 * first. Invalid input therefore throws a ValidationException before any mapping or domain call
 * happens. The enable and disable methods skip validation and go straight to mapping. The class
 * keeps no state beyond its injected collaborators.
 */
using AutoMapper;
using Domain.Shared;
using FluentValidation;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Service;
using Weldalio.UGD.Domain.Dto.StockWarnSetting;
using Weldalio.UGD.Domain.DomainService;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.UGD.Application.Service
{
    public class StockWarnSettingApplicationService : IStockWarnSettingApplicationService,IScopedService
    {
        private readonly IMapper mapper;
        private readonly StockWarnSettingDomainService service;
        private readonly IValidator<StockWarnAddOrUpdateDto> addOrUpdateValidator;
        private readonly IValidator<StockWarnDeleteBatchDto> deleteBatchValidator;
        private readonly IValidator<StockWarnDataGetDto> getValidator;
        private readonly IValidator<StockWarnDefaultValueGetDto> getDefaultValidator;

        /// <summary>
        /// The parameter named validator is the one stored as addOrUpdateValidator; each of the
        /// other validators keeps its own name.
        /// </summary>
        public StockWarnSettingApplicationService(IMapper mapper,
          StockWarnSettingDomainService service,
          IValidator<StockWarnAddOrUpdateDto> validator,
          IValidator<StockWarnDeleteBatchDto> deleteBatchValidator,
          IValidator<StockWarnDataGetDto> getValidator,
          IValidator<StockWarnDefaultValueGetDto> getDefaultValidator)
        {
            this.mapper = mapper;
            this.service = service;
            addOrUpdateValidator = validator;
            this.deleteBatchValidator = deleteBatchValidator;
            this.getValidator = getValidator;
            this.getDefaultValidator = getDefaultValidator;
        }

        /// <summary>
        /// The whole dto is validated, but only dto.Info is mapped. An Id that is null, empty or
        /// whitespace (for example "  ") makes this an add. Any other Id makes it an update of that
        /// record.
        /// </summary>
        public async Task AddOrUpdate(StockWarnAddOrUpdateDto dto)
        {
            await addOrUpdateValidator.ValidateAndThrowAsync(dto);
            var request = mapper.Map<StockWarnSettingDto, StockWarnSettingRequest>(dto.Info);
            if (!string.IsNullOrWhiteSpace(request.Id))
            {
                await service.Update(request);
            }
            else
            {
                await service.Add(request);
            }
        }

        public async Task DeleteBatch(StockWarnDeleteBatchDto dto)
        {
            await deleteBatchValidator.ValidateAndThrowAsync(dto);
            var request = mapper.Map<StockWarnDeleteBatchDto, StockWarnDeleteBatchRequest>(dto);
            await service.DeleteBatch(request);
        }

        /// <summary>
        /// The request is validated and mapped, the matching StockWarnData entities are fetched,
        /// and the list is mapped to StockWarnDataDto items by the configured AutoMapper profile.
        /// </summary>
        public async Task<IList<StockWarnDataDto>> Get(StockWarnDataGetDto dto)
        {
            await getValidator.ValidateAndThrowAsync(dto);
            var request = mapper.Map<StockWarnDataGetDto, StockWarnSettingGetRequest>(dto);
            var list = await service.Get(request);

            return mapper.Map<IList<Domain.Entity.StockWarnSetting.StockWarnData>, IList<StockWarnDataDto>>(list);
        }

        public async Task<string> GetDefaultValue(StockWarnDefaultValueGetDto dto)
        {
            await getDefaultValidator.ValidateAndThrowAsync(dto);
            var request = mapper.Map<StockWarnDefaultValueGetDto, StockWarnSettingDefaultValueGetRequest>(dto);
            var defaultValue = await service.GetDefaultValue(request);
            // When the domain service returns null, the null-conditional gives the caller null
            // instead of throwing.
            return defaultValue?.DefaultValue;
        }

        /// <summary>
        /// Unlike the other entry points, enable and disable call no validator, so the mapped
        /// request reaches the domain service unchecked.
        /// </summary>
        public async Task EnableStockWarnAsync(StockWarnEnableSetDto dto)
        {
            var request = mapper.Map<StockWarnEnableSetDto, WarnEnableSetRequest>(dto);
            await service.EnableStockWarnAsync(request);
        }

        public async Task DisableStockWarnAsync(StockWarnDisableSetDto dto)
        {
            var request = mapper.Map<StockWarnDisableSetDto, WarnDisableSetRequest>(dto);
            await service.DisableStockWarnAsync(request);
        }

    }
}
