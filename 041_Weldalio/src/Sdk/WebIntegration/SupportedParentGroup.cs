/*
 * Serialized with System.Text.Json as {"key": ..., "group": [...]}; a new instance has key "stock"
 * and an empty, non-null group list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// AdapterManager：支持加入组的父菜单
    /// </summary>
    public class SupportedParentGroup
    {
        [JsonPropertyName("key")] public string Key { get; set; } = "stock";

        [JsonPropertyName("group")]
        public List<SupportedGroup> Groups { get; set; } = new List<SupportedGroup>();
    }
}
