using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using GalvoLin.Abstractions;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk
{
    /// <summary>
    /// MCP组件管理接口
    /// 负责管理和操作MCP组件元数据，支持通过组件唯一ID获取已打开的插件实例信息
    /// 通过组件实例ID可以获取任意指定的插件实例，并通过该实例服务获得与插件内部API交互的细节
    /// 支持获取全局函数等操作
    /// </summary>
    public interface IMcpComponent
    {
        /// <summary>
        /// 根据组件ID、名称、模块、是否包含数据配置和是否包含当前数据，获取组件数据信息
        /// </summary>
        /// <param name="componentId">组件唯一标识（可选，优先级高于name，若同时传入则以componentId为准）</param>
        /// <param name="componentName">组件名称（可选，若不传则返回模块下所有组件，若传入则返回该名称组件，不存在则返回空数组）</param>
        /// <param name="module">组件所属模块（可选，若不传则默认前端默认模块，若为“共享”则需传入）</param>
        /// <param name="includeDataConfig">是否包含组件数据配置信息（true-包含，false-不包含）</param>
        /// <param name="includeCurrentData">是否包含组件当前数据信息（true-包含，false-不包含）</param>
        /// <returns>返回JSON数组，展示组件详细信息；无匹配组件时返回空数组</returns>
        Task<JArray> GetComponentDataAsync(
            string componentId,
            string componentName,
            string module,
            bool includeDataConfig,
            bool includeCurrentData);

        /// <summary>
        /// 打开指定组件（MCP调用场景）
        /// 接收组件名称、额外参数（含模块、数据配置、证券、周期），返回组件打开结果（含插件实例ID，失败时返回null）
        /// 内部需做打开前状态校验，规范异常处理与日志输出，确保操作可追溯
        /// </summary>
        /// <param name="name">组件名称（必填，参考库组件言简意赅的说法，大小写不敏感）</param>
        /// <param name="pluginId">打开成功后生成的组件唯一实例ID（MCP插件ID，失败时为null）</param>
        /// <param name="symbol">证券类型（如"SH.688187"，传入该参数时切换到指定证券）</param>
        /// <param name="period">周期类型（如"Candle_1year"，仅支持K线周期）</param>
        /// <param name="additionalParams">额外参数JSON对象（若支持opentabs则传{"opentabs":"true"}，若支持证券类型和周期类型则传{"symbol":"SH.688187","period":"Day"}）</param>
        /// <returns>打开结果JObject，包含success、pluginId、entityId、error等字段，其中error需中文，pluginId为MCP插件ID，entityId为组件ID</returns>
        JObject OpenComponent(string name, ref string pluginId, string symbol = null, string period = null, JObject additionalParams = null);

        /// <summary>
        /// 导入组件配置（MCP调用场景）
        /// 接收组件实例ID与配置文件列表，将外部配置文件数据通过组件设置接口加载到指定组件实例中
        /// 核心：文件类型判断，Script类型按脚本名导入，非Script类型按文件名导入
        /// </summary>
        /// <param name="componentId">组件实例ID（用于唯一标识目标组件实例）</param>
        /// <param name="name">组件名称（如“飘带”“MiniList”，用于匹配目标组件实例类型）</param>
        /// <param name="configFiles">配置文件JSON列表（每个元素含fileType/content，Script类型额外含scriptName，导入失败时跳过当前文件并记录错误）</param>
        /// <returns>JObject - 导入结果数据："success"-布尔值（true表示无导入失败，false表示存在导入失败），"skippedFiles"-导入失败时返回字符串集合（失败原因），所有文件都成功时省略该字段</returns>
        /// <exception cref="ArgumentException">传入无效参数（如componentId为null/空串、name为null/空串、configFiles为null/空数组）时抛出</exception>
        Task<JObject> ImportComponentConfigAsync(string componentId, string name, JArray configFiles);

        /// <summary>
        /// 三方组件浮动打开（各业务方自主实现）
        /// </summary>
        /// <param name="componentName">组件名称</param>
        /// <returns>为NULL表示打开成功，不为空时返回异常信息</returns>
        string OpenFloatComponent(string componentName);
        /// <summary>
        /// 获取指定模块中所有组件的实体ID与名称映射
        /// </summary>
        /// <returns>键为模块名称、值为实体ID，包含实体名称-实体ID映射关系的字典集合</returns>
        Dictionary<string, string> GetLibraryComponentsList();
        /// <summary>
        /// 获取全局函数（新增语言服务配套的函数文档资源）清单
        /// </summary>
        /// <returns>返回全局函数清单JSON对象</returns>
        JObject GetGlobalFunctionsList();

        /// <summary>
        /// 根据组件实例ID获取组件实例服务（MCP专用）
        /// 内部调用GetInstanceById获取通用实例，进行类型校验后返回强类型服务
        /// 适用场景：通过实例ID直接获取目标组件的专属操作接口
        /// 向下兼容：如组件继承IMcpComponentInstance仍可通过此方法获取，但推荐直接继承IMcpGetDataInterface
        /// </summary>
        /// <param name="instanceId">组件实例ID（由OpenComponent返回，非空非null）</param>
        /// <returns>符合IMcpComponentInstance接口的组件实例服务，未找到或类型不符时返回null</returns>
        IMcpComponentInstance GetInstanceService(string instanceId);

        /// <summary>
        /// 新增方法：根据组件唯一实例ID获取核心可视化接口（IMcpGetDataInterface）
        /// 与GetInstanceService类似，但直接返回IMcpGetDataInterface，减少一次继承转换
        /// 设计原则：向下兼容，不影响原有GetInstanceService逻辑
        /// </summary>
        /// <param name="instanceId">组件唯一实例ID（系统生成的uuid，非空）</param>
        /// <returns>符合IMcpGetDataInterface接口的目标实例实例，未找到、类型不匹配或异常时返回null</returns>
        IMcpGetDataInterface GetInstanceById(string instanceId);

        /// <summary>
        /// 根据组件名称查询已创建的组件实例集合（MCP核心查询方法）
        /// 核心逻辑：模块注册/注销时更新组件实例集合，保证返回列表与实际创建实例一致
        /// </summary>
        /// <param name="componentName">组件名称（如miniList/表格/NewQUBarView，非空非null）</param>
        /// <returns>符合组件名称的实例列表（无匹配/异常时返回空集合）</returns>
        List<IMcpComponentInstance> GetInstancesByType(string componentName);

        /// <summary>
        /// 获取全局所有可见组件实例（MCP专用核心方法）
        /// 返回客户端当前可见的所有业务侧组件实例，非子实例
        /// 设计原则：非侵入式（不修改原有模块逻辑）、失败兜底、容错性强（避免脏数据）
        /// </summary>
        /// <returns>符合条件的IMcpComponentInstance列表（无匹配或异常时返回空集合）</returns>
        List<IMcpComponentInstance> GetAllVisibleInstances();

        /// <summary>
        /// 关闭指定组件实例
        /// </summary>
        /// <param name="instanceId">组件实例ID（由OpenComponent返回）</param>
        /// <param name="checkFloating">【可选参数-默认值=false】 是否判定为浮动窗口,Dock组件无此配置项：【true-是浮动窗口】、【false-不是浮动窗口】</param>
        /// <returns>返回关闭结果，包含success和error/message字段</returns>
        JObject CloseComponent(string instanceId, bool checkFloating = false);
    }
}
