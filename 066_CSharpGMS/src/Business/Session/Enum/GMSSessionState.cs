/*
 * Lists session states numbered 0 to 4 in declaration order, so reordering them changes their
 * integer values.
 */
namespace CSharpGMS.Business.Session.Enum {
    public enum GMSSessionState {
        Created,
        Connecting,
        Authing,
        Ready,
        NotExist
    }
}
