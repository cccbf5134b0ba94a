using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The customer of a product queue: in its turn on the queue's semaphore it takes the products in
    /// batches of the given size (filtered, newest or oldest first), hands each batch to the custom
    /// function and removes it once that reports it used up, until none is left; a batch the function
    /// refuses stays queued and ends the round.
    /// </summary>
    public class TConsumer<T> : IConfigurableCustomer<T> where T : class
    {
        public async Task<bool> DoCustomeAndRemove(IProducer<T> producer, CustomeArgs<T> customeArgs)
        {
            await producer.Semaphore.WaitAsync();
            try
            {
                while (true)
                {
                    var batch = producer.GetProducts(customeArgs.PerTimeCustomSize, customeArgs.FilterPredicate, customeArgs.IsNewerFirstUse).ToList();
                    if (batch.Count == 0)
                        return true;
                    if (!await customeArgs.CustomeFunc(batch))
                        return false;
                    if (!producer.RemoveProducts(batch))
                        return false;
                }
            }
            finally
            {
                producer.Semaphore.Release();
            }
        }
    }
}
