/*
 * Commands that open help, feedback, community for a security string, customer service and about.
 */
namespace Weldalio.Context
{
    public interface ISupportCommand : IWeldalioInterface
    {
        void OpenHelpCenter();
        void OpenFeedBack();
        void OpenCommunity(string security);
        void OpenCustomerService();
        void OpenAboutBox();
    }
}
