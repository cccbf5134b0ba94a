using Weldalio.Measurablity;
using SdkBurying = Weldalio.Sdk.BratenorBurying;

namespace Product.Voyager
{
    /// <summary>
    /// The usage records of the shared libraries (ToolSet.Current.BratenorControl), which Voyager sends
    /// through the SDK's WeldalioBratenor on the current page. The libraries' devices and inputs carry
    /// the SDK's numbers.
    /// </summary>
    class BratenorControl : IBratenorControl
    {
        public void AddAction(int id, BratenorInputDevice device, BratenorUserInput userInput, BratenorBuryingType buryingType, params string[] action_name)
        {
            Weldalio.Sdk.WeldalioBratenor.Current.SendActionInPage(id, (Weldalio.Sdk.BratenorInputDevice)(int)device,
                (Weldalio.Sdk.BratenorUserInput)(int)userInput, ToBurying(buryingType), action_name);
        }

        public void AddShowAction(int id, params string[] action_name) => Weldalio.Sdk.WeldalioBratenor.Current.SendShow(id, action_name);

        private static SdkBurying ToBurying(BratenorBuryingType type)
        {
            switch (type)
            {
                case BratenorBuryingType.status:
                    return SdkBurying.status;
                case BratenorBuryingType.show:
                    return SdkBurying.show;
                case BratenorBuryingType.Empty:
                    return SdkBurying.None;
                default:
                    return SdkBurying.action;
            }
        }
    }
}
