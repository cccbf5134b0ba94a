/*
 * Returns whatever PlanManagerVM.GetInstance gives, on every read.
 */
namespace Weldalio.DrawLineTool.MVVM.Services
{
    class PlanManagerService
    {
        public PlanManagerVM PlanManagerVM => PlanManagerVM.GetInstance();
    }
}
