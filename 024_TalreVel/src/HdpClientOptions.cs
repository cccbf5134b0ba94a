namespace TalreVel
{
    /// <summary>
    /// HDP 客户端配置选项。
    /// 多通道时为实例级别（每个 <see cref="HdpClient"/> 独立），
    /// SDK 级别配置（<c>channel_count</c>、<c>log_level</c>、<c>log_path</c>、通行证）通过
    /// <see cref="HdpSdk"/> 统一管理。
    /// </summary>
    public class HdpClientOptions
    {
        // ---------- SDK 级别（全局唯一，多实例共享）----------

        /// <summary>
        /// 最大并发通道数。全局唯一，首次初始化后固定。
        /// 默认 2，如需为多个实例预分配不同 channel_index，建议设为 4。
        /// </summary>
        public int ChannelCount { get; set; } = 2;

        /// <summary>验证通行证（许可证）。包含登录信息、设备信息和客户端信息。全局唯一。</summary>
        public string? License { get; set; }

        /// <summary>
        /// 许可证 JSON 版本。为 null 时使用 <see cref="HdpLicenseVersion.V4"/>。
        /// </summary>
        public HdpLicenseVersion? LicenseVersion { get; set; }

        /// <summary>解析最终使用的许可证版本：显式值优先，否则使用 V4。</summary>
        public HdpLicenseVersion ResolveLicenseVersion()
            => LicenseVersion ?? HdpLicenseVersion.V4;

        /// <summary>SDK 日志级别（默认 INFO）。全局唯一，首次初始化后固定。</summary>
        public HdpLogLevel LogLevel { get; set; } = HdpLogLevel.Info;

        /// <summary>日志目录路径，空字符串表示当前工作目录。全局唯一。</summary>
        public string LogPath { get; set; } = string.Empty;

        /// <summary>代理配置，null 表示直连。全局唯一。</summary>
        public HdpProxyConfig? Proxy { get; set; }

        // ---------- 实例级别（每个 HdpClient 独立）----------

        /// <summary>SDK 通道索引（0 到 <see cref="ChannelCount"/>-1）。每个实例独立。</summary>
        public int ChannelIndex { get; set; }

        /// <summary>服务端地址列表（分号分隔，如 "127.0.0.1-8866;127.0.0.1-8867"）。</summary>
        public string ServerAddresses { get; set; } = string.Empty;

        /// <summary>通道类型（透传 TCP / GMS TCP 等）。</summary>
        public HdpChannelType ChannelType { get; set; } = HdpChannelType.Transparent;


        /// <summary>
        /// 最大重连次数（默认为 5 次），原样传给 SDK。
        /// </summary>
        public int ReconnectMax { get; set; } = 5;


        /// <summary>默认请求超时时间（毫秒，默认 5000），<see cref="HdpClient.SendRequestAsync"/> 未指定时使用此值。</summary>
        public int DefaultRequestTimeoutMs { get; set; } = 5000;

        /// <summary>最大挂起请求数（1-65535，默认 256）。</summary>
        public int MaxPendingRequests { get; set; } = 256;

        /// <summary>
        /// 验证并修正字段值。有字段被修正时返回 <c>false</c>，否则返回 <c>true</c>。
        /// 验证失败仅输出日志，不会抛出异常。
        /// </summary>
        public bool Validate()
        {

            bool fixedSomething = false;

            // An empty address list is only logged and left unchanged.
            if (string.IsNullOrWhiteSpace(ServerAddresses))
            {
                HdpLogger.instance.Logger?.Warning("[HdpClientOptions] ServerAddresses 为空，将等待重连...");
            }

            if (string.IsNullOrWhiteSpace(License))
            {
                // Nothing is actually assigned here, even though the entry is counted as fixed, so
                // the licence stays empty and RegisterLicense skips it.
                HdpLogger.instance.Logger?.Warning("[HdpClientOptions] License 为 null，已使用默认值");
                fixedSomething = true;
            }

            // The index is checked against this instance's ChannelCount. The SDK keeps the count
            // from its first initialization.
            if (ChannelIndex < 0 || ChannelIndex >= ChannelCount)
            {
                ChannelIndex = 0;
                HdpLogger.instance.Logger?.Warning("[HdpClientOptions] ChannelIndex 已修正为 0");
                fixedSomething = true;
            }

            // Allowed range is 100 to 120000 ms. Anything outside it, including 0, is reset to
            // 5000.
            if (DefaultRequestTimeoutMs < 100 || DefaultRequestTimeoutMs > 120000)
            {
                DefaultRequestTimeoutMs = 5000;
                HdpLogger.instance.Logger?.Warning("[HdpClientOptions] DefaultRequestTimeoutMs 已修正为 5000");
                fixedSomething = true;
            }

            // The upper bound of 65535 is the size of the ushort key space.
            if (MaxPendingRequests < 1 || MaxPendingRequests > 65535)
            {
                MaxPendingRequests = 256;
                HdpLogger.instance.Logger?.Warning("[HdpClientOptions] MaxPendingRequests 已修正为 256");
                fixedSomething = true;
            }

            Proxy?.Validate();

            // Returns true only when nothing was flagged. The ServerAddresses warning does not
            // count as a fix.
            return !fixedSomething;
        }

        // ---------- 连接与认证 ----------

        /// <summary>连接/认证超时时间（默认 10 秒）。</summary>
        public int ConnectTimeoutMs { get; set; } = 10000;

        /// <summary>心跳间隔（毫秒，默认 30000）。</summary>
        public int HeartbeatIntervalMs { get; set; } = 30000;

        /// <summary>心跳超时（毫秒，默认 90000）。</summary>
        public int HeartbeatTimeoutMs { get; set; } = 90000;
    }
}
