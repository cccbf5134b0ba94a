/*
 * Builds the whole warning service graph once and exposes its three application services through a
 * singleton. The lazy factory creates the validators, one shared AutoMapper mapper, three domain
 * services over a single HttpRepository, and then the application services that take them, so each
 * dependency exists before the object that consumes it. Callers reach everything through Instance,
 * and the private constructor leaves the factory as the only way to build a UGDManager.
 */
using AutoMapper;
using Weldalio.UGD.Application.Contracts.Service;
using System;
using Weldalio.UGD.Application.Service;
using Infrastructure.Http;
using Weldalio.UGD.Application.Contracts.Dto.WarnType;
using Weldalio.UGD.Application.Validator;
using Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting;
using Weldalio.UGD.Application.Contracts.Dto.WarnPush;
using Weldalio.UGD.Application.Profile;
using Weldalio.UGD.Domain.DomainService;
using IMapper = AutoMapper.IMapper;
using IValidator = FluentValidation.IValidator;

namespace Weldalio.UGD.DataProtocol
{
    public class UGDManager
    {
        private UGDManager(
            IWarnTypeApplicationService typeService,
            IStockWarnSettingApplicationService stockWarnService,
            IWarnPushApplicationService pushService
            )
        {
            TypeService = typeService;
            StockWarnService = stockWarnService;
            PushService = pushService;
        }

        public static UGDManager Instance => _Instance.Value;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs this factory only on the first read of Instance
        /// and is thread-safe, so concurrent first callers share one object; an exception thrown
        /// here is cached and rethrown on every later read.
        /// </summary>
        private static readonly Lazy<UGDManager> _Instance
            = new Lazy<UGDManager>(() =>
            {
                // One repository is handed to all three domain services, so all their HTTP access
                // goes through this single object.
                var httpRepository = new HttpRepository();
                #region Validators
                var warnTypeGetAllDtoValidator = new WarnTypeGetAllDtoValidator();
                var stockWarnIndexDtoValidator = new StockWarnIndexDtoValidator();
                var weldalioWarnPushSettingDtoValidator = new WeldalioWarnPushSettingDtoValidator();
                // Composite validators receive their child validators, so the inner ones are
                // created first; this settings validator is nested again inside the stock warn
                // settings validator below.
                var warnPushSettingValidator = new WarnPushSettingDtoValidator(weldalioWarnPushSettingDtoValidator);
                var stockWarnAddOrUpdateDtoValidator = new StockWarnAddOrUpdateDtoValidator(
                    new StockWarnSettingDtoValidator(stockWarnIndexDtoValidator, warnPushSettingValidator));
                var stockWarnDeleteBatchValidator = new StockWarnSettingDeleteBatchValidator();
                var stockWarnDataGetDtoValidator = new StockWarnDataGetDtoValidator();
                var stockWarnDefaultValueGetDtoValidator = new StockWarnDefaultValueGetDtoValidator();
                var warnPushRecordGetDtoValidator = new WarnPushRecordGetDtoValidator();
                var warnPushSettingGetDtoValidator = new WarnPushSettingGetDtoValidator();
                var warnPushSettingSetDtoValidator = new WarnPushSettingSetDtoValidator();
                #endregion Validators
                #region MapperConfiguration
                // One mapper, built from the full profile list, is shared by all three application
                // services.
                var mapper = GetMapper();
                #endregion
                #region DomainServices
                var warnTypeDomainService = new WarnTypeDomainService(httpRepository);
                var stockWarnDomainService = new StockWarnSettingDomainService(httpRepository);
                var warnPushDomainService = new WarnPushDomainService(httpRepository);
                #endregion
                #region ApplicationServices
                // Each application service gets its validators, its domain service and the shared
                // mapper; a service whose constructor changes must be updated here, as this
                // factory is the only place they are wired.
                var typeService = new WarnTypeApplicationService(warnTypeGetAllDtoValidator,
                    warnTypeDomainService, mapper);
                var stockWarnService = new StockWarnSettingApplicationService(mapper,
                    stockWarnDomainService, stockWarnAddOrUpdateDtoValidator, stockWarnDeleteBatchValidator,
                    stockWarnDataGetDtoValidator, stockWarnDefaultValueGetDtoValidator);
                var warnPushService = new WarnPushApplicationService(warnPushDomainService, mapper,
                    warnPushRecordGetDtoValidator, warnPushSettingGetDtoValidator, warnPushSettingSetDtoValidator);
                #endregion
                return new UGDManager(typeService: typeService, stockWarnService: stockWarnService,
                    pushService: warnPushService);
            });

        /// <summary>
        /// Assigned only in the private constructor and read-only afterwards, so the service set
        /// cannot be swapped once the singleton is built.
        /// </summary>
        public readonly IWarnTypeApplicationService TypeService;
        public readonly IStockWarnSettingApplicationService StockWarnService;
        public readonly IWarnPushApplicationService PushService;

        /// <summary>
        /// Registers the mapping profiles the application services rely on and compiles them into a
        /// mapper; a type pair defined in none of the listed profiles cannot be mapped at run time,
        /// so a new profile has to be added to this list.
        /// </summary>
        private static IMapper GetMapper()
        {
            var config = new MapperConfiguration(t =>
            {
                t.AddProfile<WarnTypeProfile>();
                t.AddProfile<WarnCondProfile>();
                t.AddProfile<StockWarnSettingDtoProfile>();
                t.AddProfile<StockWarnDeleteBatchDtoProfile>();
                t.AddProfile<StockWarnDataProfile>();
                t.AddProfile<StockWarnDataGetDtoProfile>();
                t.AddProfile<StockWarnEnableDtoProfile>();
                t.AddProfile<StockWarnDisableDtoProfile>();
                t.AddProfile<WarnPushFrequencyGetDtoProfile>();
                t.AddProfile<WarnPushFrequencyProfile>();
                t.AddProfile<WarnPushFrequencySetDtoProfile>();
                t.AddProfile<WarnPushRecordDataProfile>();
                t.AddProfile<WarnPushRecordGetDtoProfile>();
                t.AddProfile<WarnPushSettingGetDtoProfile>();
                t.AddProfile<WarnPushSettingSetDtoProfile>();
                t.AddProfile<StockWarnDefaultValueGetDtoProfile>();
                t.AddProfile<WarnTypeGetAllDtoProfile>();
            });
            // CreateMapper runs once per call, and the lazy factory calls this method once, so the
            // configuration is compiled a single time.
            var mapper = config.CreateMapper();
            return mapper;
        }
    }
}
