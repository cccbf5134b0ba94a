using System;

namespace Newtonsoft.Json
{
    /// <summary>
    /// Specifies the state of the <see cref="JsonWriter" />.
    /// </summary>
    public enum WriteState
    {
        /// <summary>
        /// An exception has been thrown, which has left the <see cref="JsonWriter" /> in an invalid state.
        /// You may call the <see cref="JsonWriter.Close()" /> method to put the <see cref="JsonWriter" /> in the <c>Closed</c> state.
        /// Any other <see cref="JsonWriter" /> method calls results in an <see cref="InvalidOperationException" /> being thrown.
        /// </summary>
        Error = 0,

        /// <summary>
        /// The <see cref="JsonWriter.Close()" /> method has been called.
        /// </summary>
        Closed = 1,

        /// <summary>
        /// An object is being written.
        /// </summary>
        Object = 2,

        /// <summary>
        /// A array is being written.
        /// </summary>
        Array = 3,

        /// <summary>
        /// A constructor is being written.
        /// </summary>
        Constructor = 4,

        /// <summary>
        /// A property is being written.
        /// </summary>
        Property = 5,

        /// <summary>
        /// A write method has not been called.
        /// </summary>
        Start = 6
    }

    /// <summary>
    /// Specifies how the serializer treats an object that refers back to one already being
    /// serialized. Values are explicit so settings stored as numbers keep their meaning.
    /// </summary>
    public enum ReferenceLoopHandling
    {
        /// <summary>
        /// Throw a <see cref="JsonSerializationException"/> when a loop is encountered.
        /// </summary>
        Error = 0,
        /// <summary>
        /// Ignore loop references and do not serialize.
        /// </summary>
        Ignore = 1,
        /// <summary>
        /// Serialize loop references.
        /// </summary>
        Serialize = 2
    }

    /// <summary>
    /// Indicates how JSON text output is formatted.
    /// </summary>
    public enum Formatting
    {
        /// <summary>
        /// No special formatting is applied. This is the default.
        /// </summary>
        None = 0,

        /// <summary>
        /// Causes child objects to be indented according to the <see cref="JsonTextWriter.Indentation"/> and <see cref="JsonTextWriter.IndentChar"/> settings.
        /// </summary>
        Indented = 1
    }

    /// <summary>
    /// Specifies how dates are formatted when writing JSON text.
    /// </summary>
    public enum DateFormatHandling
    {
        /// <summary>
        /// Dates are written in the ISO 8601 format, e.g. <c>"2012-03-21T05:40Z"</c>.
        /// </summary>
        IsoDateFormat = 0,

        /// <summary>
        /// Dates are written in the Microsoft JSON format, e.g. <c>"\/Date(1198908717056)\/"</c>.
        /// </summary>
        MicrosoftDateFormat = 1,
    }

    /// <summary>
    /// Specifies float format handling options when writing special floating point numbers, e.g. <see cref="F:Double.NaN" />,
    /// <see cref="F:Double.PositiveInfinity" /> and <see cref="F:Double.NegativeInfinity" /> with <see cref="JsonWriter" />.
    /// </summary>
    public enum FloatFormatHandling
    {
        /// <summary>
        /// Write special floating point values as strings in JSON, e.g. <c>"NaN"</c>, <c>"Infinity"</c>, <c>"-Infinity"</c>.
        /// </summary>
        String = 0,

        /// <summary>
        /// Write special floating point values as symbols in JSON, e.g. <c>NaN</c>, <c>Infinity</c>, <c>-Infinity</c>.
        /// Note that this will produce non-valid JSON.
        /// </summary>
        Symbol = 1,

        /// <summary>
        /// Write special floating point values as the property's default value in JSON, e.g. <c>0.0</c> for a <see cref="System.Double"/> property, <c>null</c> for a <see cref="Nullable{T}"/> with type of <see cref="System.Double"/>.
        /// </summary>
        DefaultValue = 2
    }

    /// <summary>
    /// Specifies how strings are escaped when writing JSON text.
    /// </summary>
    public enum StringEscapeHandling
    {
        /// <summary>
        /// Only control characters (e.g. newline) are escaped.
        /// </summary>
        Default = 0,
        /// <summary>
        /// All non-ASCII and control characters (e.g. newline) are escaped.
        /// </summary>
        EscapeNonAscii = 1,
        /// <summary>
        /// HTML (&lt;, &gt;, &amp;, &apos;, &quot;) and control characters (e.g. newline) are escaped.
        /// </summary>
        EscapeHtml = 2
    }

    /// <summary>
    /// Specifies how date formatted strings are parsed when reading JSON text.
    /// </summary>
    public enum DateParseHandling
    {
        /// <summary>
        /// Dates are not parsed when reading JSON text.
        /// </summary>
        None = 0,

        /// <summary>
        /// Dates are parsed to <see cref="System.DateTime"/> when reading JSON text.
        /// </summary>
        DateTime = 1,

        /// <summary>
        /// Date are parsed to <see cref="DateTimeOffset"/> when reading JSON text.
        /// </summary>
        DateTimeOffset = 2,
    }

    /// <summary>
    /// Specifies how floating point numbers, e.g. 1.0 and 9.9, are parsed when reading JSON text.
    /// </summary>
    public enum FloatParseHandling
    {
        /// <summary>
        /// Floating point numbers are parsed to <see cref="Double"/>.
        /// </summary>
        Double = 0,

        /// <summary>
        /// Floating point numbers are parsed to <see cref="Decimal"/>.
        /// </summary>
        Decimal = 1,
    }

    /// <summary>
    /// Specifies how <see cref="DateTime"/> time zones are handled when writing JSON text.
    /// </summary>
    public enum DateTimeZoneHandling
    {
        /// <summary>
        /// <see cref="DateTime"/> time zones are written out as local, e.g. <c>"2000-03-20T05:40:00+01:00"</c>.
        /// </summary>
        Local = 0,

        /// <summary>
        /// <see cref="DateTime"/> time zones are written out in Coordinated Universal Time (UTC), e.g. <c>"2000-03-20T04:40:00Z"</c>.
        /// </summary>
        Utc = 1,

        /// <summary>
        /// <see cref="DateTime"/> time zones are written out exactly as specified e.g. <c>"2000-03-20T05:40:00"</c>.
        /// </summary>
        Unspecified = 2,

        /// <summary>
        /// <see cref="DateTime"/> time zones are written out as ISO 8601 format and preserve the time zone, e.g. <c>"2000-03-20T05:40:00+01:00"</c>, <c>"2000-03-20T04:40:00Z"</c>, <c>"2000-03-20T05:40:00"</c>.
        /// </summary>
        RoundtripKind = 3
    }

    /// <summary>
    /// Specifies default value handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    [Flags]
    public enum DefaultValueHandling
    {
        /// <summary>
        /// Include members where the member value is the same as the member's default value when serializing objects.
        /// Included members are written to JSON. Has no effect when deserializing.
        /// </summary>
        Include = 0,

        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// so that is is not written to JSON.
        /// This option will ignore all default values (e.g. <c>null</c> for objects and nullable; <c>0</c> for integers,
        /// decimals and floating point numbers; and <c>false</c> for booleans). The default value ignored can be changed by
        /// placing the <see cref="DefaultValueAttribute"/> on the property.
        /// </summary>
        Ignore = 1,

        /// <summary>
        /// Members with a default value but no JSON will be set to their default value when deserializing.
        /// </summary>
        Populate = 2,

        /// <summary>
        /// Ignore members where the member value is the same as the member's default value when serializing objects
        /// and sets members to their default value when deserializing.
        /// </summary>
        IgnoreAndPopulate = 3
    }

    /// <summary>
    /// Specifies how objects are created when loading JSON.
    /// </summary>
    public enum ObjectCreationHandling
    {
        /// <summary>
        /// Reuse existing objects, create new objects when needed.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Only reuse existing objects.
        /// </summary>
        Reuse = 1,

        /// <summary>
        /// Always create new objects.
        /// </summary>
        Replace = 2
    }

    /// <summary>
    /// Specifies reference handling options for the <see cref="JsonSerializer"/>. Note that references cannot be preserved when a value is set via a non-default constructor such as those that accept arguments.
    /// </summary>
    [Flags]
    public enum PreserveReferencesHandling
    {
        /// <summary>
        /// Do not preserve references when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Preserve references when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Preserve references when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Preserve references when serializing.
        /// </summary>
        All = Arrays | Objects
    }

    /// <summary>
    /// Specifies type name handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    [Flags]
    public enum TypeNameHandling
    {
        /// <summary>
        /// Do not include the .NET type name when serializing types.
        /// </summary>
        None = 0,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON object structure.
        /// </summary>
        Objects = 1,
        /// <summary>
        /// Include the .NET type name when serializing into a JSON array structure.
        /// </summary>
        Arrays = 2,
        /// <summary>
        /// Always include the .NET type name when serializing.
        /// </summary>
        All = Arrays | Objects,
        /// <summary>
        /// Include the .NET type name when the type of the object being serialized is not the same as its declared type.
        /// Note that this doesn't include the root serialized object by default.
        /// </summary>
        Auto = 4
    }

    /// <summary>
    /// Specifies type name assembly format handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum TypeNameAssemblyFormatHandling
    {
        /// <summary>
        /// Write the assembly name as a simple name (e.g. SimpleAssembly). This format will not include version, culture or token information. If a type is in the same assembly as the root serialized object's then its assembly name will not be written.
        /// </summary>
        Simple = 0,
        /// <summary>
        /// Write the assembly name in its full form (e.g. SimpleAssembly, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null). If a type is in the same assembly as the root serialized object's then its assembly name will not be written.
        /// </summary>
        Full = 1
    }

    /// <summary>
    /// Specifies missing member handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum MissingMemberHandling
    {
        /// <summary>
        /// Ignore a missing member and do not attempt to deserialize it.
        /// </summary>
        Ignore = 0,
        /// <summary>
        /// Throw a <see cref="JsonSerializationException"/> when a missing member is encountered during deserialization.
        /// </summary>
        Error = 1
    }

    /// <summary>
    /// Specifies null value handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum NullValueHandling
    {
        /// <summary>
        /// Include null values when serializing and deserializing objects.
        /// </summary>
        Include = 0,
        /// <summary>
        /// Ignore null values when serializing and deserializing objects.
        /// </summary>
        Ignore = 1
    }
    /// <summary>
    /// Specifies metadata property handling options for the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum MetadataPropertyHandling
    {
        /// <summary>
        /// Read metadata properties located at the start of a JSON object.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Read metadata properties located anywhere in a JSON object. Note that this setting will impact performance.
        /// </summary>
        ReadAhead = 1,
        /// <summary>
        /// Do not try to read metadata properties.
        /// </summary>
        Ignore = 2
    }
    /// <summary>
    /// Specifies how constructors are used when initializing objects during deserialization by the <see cref="JsonSerializer"/>.
    /// </summary>
    public enum ConstructorHandling
    {
        /// <summary>
        /// First attempt to use the public default constructor, then fall back to single paramatized constructor, then the non-public default constructor.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Json.NET will use a non-public default constructor before falling back to a paramatized constructor.
        /// </summary>
        AllowNonPublicDefaultConstructor = 1
    }

    /// <summary>
    /// Specifies which members of an object are serialized.
    /// </summary>
    public enum MemberSerialization
    {
        /// <summary>
        /// All public members are serialized by default. Members can be excluded using <see cref="JsonIgnoreAttribute"/> or <see cref="NonSerializedAttribute"/>.
        /// This is the default member serialization mode.
        /// </summary>
        OptOut = 0,
        /// <summary>
        /// Only members must be marked with <see cref="JsonPropertyAttribute"/> or <see cref="DataMemberAttribute"/> are serialized.
        /// This member serialization mode can also be set by marking the class with <see cref="DataContractAttribute"/>.
        /// </summary>
        OptIn = 1,
        /// <summary>
        /// All public and private fields are serialized. Members can be excluded using <see cref="JsonIgnoreAttribute"/> or <see cref="NonSerializedAttribute"/>.
        /// This member serialization mode can also be set by marking the class with <see cref="SerializableAttribute"/>
        /// and setting IgnoreSerializableAttribute on <see cref="DefaultContractResolver"/> to false.
        /// </summary>
        Fields = 2
    }

    /// <summary>
    /// Indicates whether a property is required.
    /// </summary>
    public enum Required
    {
        /// <summary>
        /// The property is not required. The default state.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The property must be defined in JSON but can be a null value.
        /// </summary>
        AllowNull = 1,
        /// <summary>
        /// The property must be defined in JSON and cannot be a null value.
        /// </summary>
        Always = 2,
        /// <summary>
        /// The property is not required but it cannot be a null value.
        /// </summary>
        DisallowNull = 3
    }

    /// <summary>
    /// Target type of a reader call, letting one shared read path apply the matching conversion.
    /// Members take implicit values from 0 in declaration order.
    /// </summary>
    internal enum ReadType
    {
        /// <summary>
        /// Plain token read with no conversion applied.
        /// </summary>
        Read,
        ReadAsInt32,
        ReadAsInt64,
        ReadAsBytes,
        ReadAsString,
        ReadAsDecimal,
        /// <summary>
        /// DateTime and DateTimeOffset are separate targets because only DateTimeOffset keeps the
        /// offset.
        /// </summary>
        ReadAsDateTime,
        ReadAsDateTimeOffset,
        ReadAsDouble,
        ReadAsBoolean
    }

    /// <summary>
    /// Token kinds reported by a JsonReader. Values are explicit and must stay fixed. Comment and
    /// constructor tokens go beyond standard JSON.
    /// </summary>
    public enum JsonToken
    {
        /// <summary>
        /// This is returned by the <see cref="JsonReader"/> if a read method has not been called.
        /// </summary>
        None = 0,

        /// <summary>
        /// An object start token.
        /// </summary>
        StartObject = 1,

        /// <summary>
        /// An array start token.
        /// </summary>
        StartArray = 2,

        /// <summary>
        /// A constructor start token.
        /// </summary>
        StartConstructor = 3,

        /// <summary>
        /// An object property name.
        /// </summary>
        PropertyName = 4,

        /// <summary>
        /// A comment.
        /// </summary>
        Comment = 5,

        /// <summary>
        /// Raw JSON.
        /// </summary>
        Raw = 6,

        /// <summary>
        /// An integer.
        /// </summary>
        Integer = 7,

        /// <summary>
        /// A float.
        /// </summary>
        Float = 8,

        /// <summary>
        /// A string.
        /// </summary>
        String = 9,

        /// <summary>
        /// A boolean.
        /// </summary>
        Boolean = 10,

        /// <summary>
        /// A null token.
        /// </summary>
        Null = 11,

        /// <summary>
        /// An undefined token.
        /// </summary>
        Undefined = 12,

        /// <summary>
        /// An object end token.
        /// </summary>
        EndObject = 13,

        /// <summary>
        /// An array end token.
        /// </summary>
        EndArray = 14,

        /// <summary>
        /// A constructor end token.
        /// </summary>
        EndConstructor = 15,

        /// <summary>
        /// A Date.
        /// </summary>
        Date = 16,

        /// <summary>
        /// Byte data.
        /// </summary>
        Bytes = 17
    }
    /// <summary>
    /// Provides an interface for using pooled arrays.
    /// </summary>
    public interface IArrayPool<T>
    {
        /// <summary>
        /// Rent an array from the pool. This array must be returned when it is no longer needed.
        /// </summary>
        /// <param name="minimumLength">The minimum required length of the array. The returned array may be longer.</param>
        /// <returns>The rented array from the pool. This array must be returned when it is no longer needed.</returns>
        T[] Rent(int minimumLength);

        /// <summary>
        /// Return an array to the pool.
        /// </summary>
        /// <param name="array">The array that is being returned.</param>
        void Return(T[] array);
    }
    /// <summary>
    /// Provides an interface to enable a class to return line and position information.
    /// </summary>
    public interface IJsonLineInfo
    {
        /// <summary>
        /// Gets a value indicating whether the class can return line information.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if LineNumber and LinePosition can be provided; otherwise, <c>false</c>.
        /// </returns>
        bool HasLineInfo();

        /// <summary>
        /// Gets the current line number.
        /// </summary>
        /// <value>The current line number or 0 if no line information is available (for example, HasLineInfo returns false).</value>
        int LineNumber { get; }

        /// <summary>
        /// Gets the current line position.
        /// </summary>
        /// <value>The current line position or 0 if no line information is available (for example, HasLineInfo returns false).</value>
        int LinePosition { get; }
    }
}
