/*
 * Defines three exceptions for a configuration file that fails to serialize, deserialize or open.
 * Each is created without arguments, and its Message is a fixed prefix followed by the base
 * message.
 */
using System;

namespace Weldalio.Sdk {
    public class SerializerFormattedFiled : Exception {
        public SerializerFormattedFiled() {
        }

        public override string Message {
            get {
                // No message is passed to the base constructor, so base.Message is the runtime's
                // default text for the exception type.
                return "序列化配置文件失败!!" + base.Message;
            }
        }
    }

    public class DeSerializerFormattedFiled : Exception {
        public DeSerializerFormattedFiled() {
        }

        public override string Message {
            get {
                return "反序列化配置文件失败!!" + base.Message;
            }
        }
    }

    public class PermissionDenied : Exception {
        public PermissionDenied() {
        }

        public override string Message {
            get {
                return "访问配置文件失败!!" + base.Message;
            }
        }
    }
}
