/*
 * Wraps the remote stock-warning API. It lists, adds, updates, batch-deletes, enables and disables
 * warning settings, and fetches condition default values. Each method follows the same steps: it
 * may stamp configured values onto the caller's request object, builds the endpoint with
 * GetWarnUrl, sends the request through the injected IHttpRepository, then calls IsValid so that a
 * failing status throws before Data is read. Queries turn missing Data into an empty list or a new
 * object. Commands require Data to be a boxed bool and map false to an operation-specific
 * exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.UGD.Domain.Dto;
using Domain.Shared;
using Weldalio.UGD.Domain.Dto.StockWarnSetting;
using Weldalio.UGD.Domain.Entity.StockWarnSetting;
using Domain.Shared.Const;
using Domain.Shared.Exceptions;

namespace Weldalio.UGD.Domain.DomainService
{
    public class StockWarnSettingDomainService : IScopedService
    {
        private readonly IHttpRepository _HttpRepository;
        
        public StockWarnSettingDomainService(IHttpRepository repository)
        {
            _HttpRepository = repository;
        }

        /// <summary>
        /// 获取股票/个股预警设置
        /// </summary>
        public async Task<IList<StockWarnData>> Get(StockWarnSettingGetRequest dto)
        {
            // The caller's dto is changed in place: any Channel it carried is replaced by the
            // configured channel before sending.
            dto.Channel = Configs.WarnChannel;
            string endpoint = Configs.WarnApiKeyGetStockWarnSetting.GetWarnUrl();
            WarnResponse<IList<StockWarnData>> response = await _HttpRepository.Get<StockWarnSettingGetRequest, WarnResponse<IList<StockWarnData>>>(dto , endpoint);
            // This must run before Data is read. A null or non-zero Status_Code throws
            // HttpReturnFailedException, so the fallback below only applies to successful replies.
            response.IsValid();
            // Null and empty results both become a new empty list, so callers never receive null.
            if (response.Data == null || !response.Data.Any())
            {
                return new List<StockWarnData>();
            }
            return response.Data;
        }
        
        /// <summary>
        /// 新增股票/个股预警设置
        /// </summary>
        public async Task Add(StockWarnSettingRequest dto)
        {
            // Add overwrites both Channel and AppName, so any values the caller sets for them are
            // ignored; Update does the same.
            dto.Channel = Configs.WarnChannel;
            dto.AppName = Configs.WarnAppName;
            string endpoint = Configs.WarnApiKeyAddStockWarnSetting.GetWarnUrl();
            WarnResponse<object> response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, StockWarnSettingRequest, WarnResponse<object>>(null, dto , endpoint);
            response.IsValid();
            // Data is typed object, so success must arrive as a boxed bool. Null also fails the
            // is-test, and either case throws HttpReturnNullOrEmptyException carrying the server
            // message.
            if (response.Data == null || response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            // A false result means the server refused the add, which is reported separately from a
            // malformed reply.
            if ((bool)response.Data == false)
            {
                throw new StockWarnSettingAddFailedException(response.Status_Msg);
            }
        }
        
        /// <summary>
        /// 更新个股预警设置
        /// </summary>
        public async Task Update(StockWarnSettingRequest dto)
        {
            dto.Channel = Configs.WarnChannel;
            dto.AppName = Configs.WarnAppName;
            string endpoint = Configs.WarnApiKeyUpdateStockWarnSetting.GetWarnUrl();
            WarnResponse<object> response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, StockWarnSettingRequest, WarnResponse<object>>(null, dto , endpoint);
            response.IsValid();
            if (response.Data == null || response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            // Update runs the same checks as Add, but a false result raises the update-specific
            // exception.
            if ((bool)response.Data == false)
            {
                throw new StockWarnSettingUpdateFailedException(response.Status_Msg);
            }
        }
        
        /// <summary>
        /// 删除个股预警设置
        /// </summary>
        public async Task DeleteBatch(StockWarnDeleteBatchRequest dto)
        {
            // Only Channel is stamped here, because the batch request has no AppName.
            dto.Channel = Configs.WarnChannel;
            string endpoint = Configs.WarnApiKeyDeleteBatchWarnSetting.GetWarnUrl();
            WarnResponse<object> response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, StockWarnDeleteBatchRequest, WarnResponse<object>>(null, dto , endpoint);
            response.IsValid();
            if (response.Data == null || response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            if ((bool)response.Data == false)
            {
                throw new StockWarnSettingDeleteFailedException(response.Status_Msg);
            }
        }
        
        /// <summary>
        /// 获取个股数值类型预警条件默认值
        /// </summary>
        public async Task<StockWarnDefaultValue> GetDefaultValue(StockWarnSettingDefaultValueGetRequest dto)
        {
            // Unlike Get, no Channel is assigned, so the request is sent with whatever Channel the
            // caller set, possibly null.
            string endpoint = Configs.WarnApiKeyGetDefaultValue.GetWarnUrl();
            WarnResponse<StockWarnDefaultValue> response = await _HttpRepository.Get<StockWarnSettingDefaultValueGetRequest, WarnResponse<StockWarnDefaultValue>>(dto , endpoint);
            response.IsValid();
            // Only null is replaced, by a new instance whose fields are null; an object with empty
            // fields is passed through as is.
            if (response.Data == null)
            {
                return new StockWarnDefaultValue();
            }
            return response.Data;
        }

        /// <summary>
        /// 启用预警设置
        /// </summary>
        public async Task EnableStockWarnAsync(WarnEnableSetRequest dto)
        {
            var endpoint = Configs.WarnApiKeyEnableStockWarn.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnEnableSetRequest, WarnResponse<object>>(null, dto, endpoint);
            response.IsValid();
            // No Channel is stamped for enable or disable. Null Data also fails this is-test, so
            // it reaches the same exception as a non-bool value.
            if (response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
                
            }

            if ((bool)response.Data == false)
            {
                // Enable and disable throw the same failure exception type, so a caller cannot
                // tell which one failed by type alone.
                throw new StockWarnEnableOrDisableFailedException(response.Status_Msg);
            }
        }

        /// <summary>
        /// 关闭预警设置
        /// </summary>
        public async Task DisableStockWarnAsync(WarnDisableSetRequest dto)
        {
            var endpoint = Configs.WarnApiKeyDisableStockWarn.GetWarnUrl();
            var response = await _HttpRepository.PostUrlEncoded<WarnRequestBase, WarnDisableSetRequest, WarnResponse<object>>(null, dto, endpoint);
            response.IsValid();
            if (response.Data is bool == false)
            {
                throw new HttpReturnNullOrEmptyException(response.Status_Msg);
            }

            if ((bool)response.Data == false)
            {
                throw new StockWarnEnableOrDisableFailedException(response.Status_Msg);
            }
        }
    }
}
