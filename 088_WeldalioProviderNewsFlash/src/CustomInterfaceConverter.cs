/*
 * Lets System.Text.Json read and write a property declared as the interface TInterface by going
 * through the concrete class TImplementation, whose members carry the JSON mapping.
 */
using Weldalio.Core.Interfaces.DataAccess.Business;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Provider.NewsFlash
{

    /// <summary>
    /// 重写默认的接口反序列化时指向的类
    /// </summary>
    /// <typeparam name="TInterface"></typeparam>
    /// <typeparam name="TImplementation"></typeparam>
    internal class CustomInterfaceConverter<TInterface, TImplementation> : JsonConverter<TInterface> where TImplementation : TInterface
    {
        /// <summary>
        /// 让实际的TImplementation类, 以原来的TInterface接口返回
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="typeToConvert"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public override TInterface Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Deserializing as the concrete type keeps its own attributes and converters in
            // effect; the upcast holds by the where constraint.
            return (TInterface)System.Text.Json.JsonSerializer.Deserialize<TImplementation>(ref reader, options);
        }

        public override void Write(Utf8JsonWriter writer, TInterface value, JsonSerializerOptions options)
        {
            // The value must be a TImplementation instance, otherwise this cast throws.
            System.Text.Json.JsonSerializer.Serialize(writer, (TImplementation)value, options);
        }
    }
}
