namespace Product.B2B
{
    public interface IIntradeDataSession
    {
        void StopPushJob(IntradeDataPushJob data_push_job);
    }
}
