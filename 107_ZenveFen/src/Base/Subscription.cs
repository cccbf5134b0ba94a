/*
 * Defines the client side of a gRPC service with one call that sends an empty request and receives
 * a server stream of notification messages. Two marshallers built from shared helpers turn each
 * message type into bytes and back. A method descriptor ties those marshallers to the service and
 * call names. The client wraps a channel or call invoker. Each SubscriptionChannel call passes the
 * descriptor to the invoker, which returns a streaming call whose responses the notification
 * marshaller parses.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using grpc = global::Grpc.Core;

namespace Base
{
  #region Services
  public static class Subscription
  {
    /// <summary>
    /// Combined with the call name below, this forms the method path
    /// "Base.Subscription/SubscriptionChannel" that the server has to expose.
    /// </summary>
    static readonly string __ServiceName = "Base.Subscription";

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        // The payload length has to be declared before writing into the buffer writer; Complete
        // then marks the payload as finished.
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      // Fallback for messages that cannot write into a buffer: serialize to a fresh byte array and
      // hand it over in one call.
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      /// <summary>
      /// The static generic class computes this once per message type T, so the type check is not
      /// repeated on every deserialization.
      /// </summary>
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        // Buffer-capable messages parse straight from the payload as a read-only sequence; other
        // messages get a copied byte array.
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Base.Empty> __Marshaller_Base_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Base.Empty.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Base.NotificationMessage> __Marshaller_Base_NotificationMessage = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Base.NotificationMessage.Parser));

    /// <summary>
    /// Server streaming: one Empty request goes out, and any number of NotificationMessage
    /// responses come back over the same call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Base.Empty, global::Base.NotificationMessage> __Method_SubscriptionChannel = new grpc::Method<global::Base.Empty, global::Base.NotificationMessage>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "SubscriptionChannel",
        __Marshaller_Base_Empty,
        __Marshaller_Base_NotificationMessage);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 3 selects the fourth service declared in the Base proto file descriptor, so it has
      // to match the declaration order there.
      get { return global::Base.BaseReflection.Descriptor.Services[3]; }
    }
    public class SubscriptionClient : grpc::ClientBase<SubscriptionClient>
    {
      /// <summary>Creates a new client for Subscription</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public SubscriptionClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Subscription that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public SubscriptionClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected SubscriptionClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected SubscriptionClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Base.NotificationMessage> SubscriptionChannel(global::Base.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Packs the loose headers, deadline and cancellation token into CallOptions and defers to
        // the overload below, so both entry points share one call site.
        return SubscriptionChannel(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncServerStreamingCall<global::Base.NotificationMessage> SubscriptionChannel(global::Base.Empty request, grpc::CallOptions options)
      {
        // The null host lets the invoker use the channel's own target. The returned call exposes
        // the response stream, which the caller reads until the server ends it.
        return CallInvoker.AsyncServerStreamingCall(__Method_SubscriptionChannel, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override SubscriptionClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it needs a copy of the client with changed configuration, so
        // the copy keeps this client's type.
        return new SubscriptionClient(configuration);
      }
    }

  }
  #endregion
}

#endregion
