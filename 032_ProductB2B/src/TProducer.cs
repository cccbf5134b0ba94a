using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// The product queue that the behaviour sender fills and its customer empties, oldest first. The
    /// semaphore is the customer's turn: it holds it while a batch is taken, handled and removed, and an
    /// awaitable add waits for that batch to end; an add that is not awaitable goes in at once.
    /// </summary>
    public class TProducer<T> : IProducer<T> where T : class
    {
        private readonly List<T> products = new List<T>();

        public SemaphoreSlim Semaphore { get; } = new SemaphoreSlim(1, 1);

        public event Action ProductCreated;

        public event Action ProductRemoved;

        public async Task AddProductAsync(T products, bool isAwaitable = true)
        {
            if (isAwaitable)
            {
                await Semaphore.WaitAsync();
                try
                {
                    Add(products);
                }
                finally
                {
                    Semaphore.Release();
                }
            }
            else
            {
                Add(products);
            }
            ProductCreated?.Invoke();
        }

        private void Add(T product)
        {
            lock (products)
                products.Add(product);
        }

        /// <summary>
        /// Takes the used products out; true when each of them was still in the queue.
        /// </summary>
        public bool RemoveProducts(IEnumerable<T> usedProducts)
        {
            var all_removed = true;
            lock (products)
            {
                foreach (var product in usedProducts.ToList())
                    all_removed &= products.Remove(product);
            }
            ProductRemoved?.Invoke();
            return all_removed;
        }

        public IEnumerable<T> GetProducts(int productSize = int.MaxValue, Func<T, bool> filterPredicate = null, bool isNewerFirstUse = false)
        {
            List<T> snapshot;
            lock (products)
                snapshot = products.ToList();
            IEnumerable<T> result = isNewerFirstUse ? Enumerable.Reverse(snapshot) : snapshot;
            if (filterPredicate != null)
                result = result.Where(filterPredicate);
            return result.Take(productSize).ToList();
        }

        /// <summary>
        /// Puts products kept from an earlier run in front of those queued since, as the older ones.
        /// </summary>
        public void InitProducts(IEnumerable<T> baseBehaviors)
        {
            lock (products)
                products.InsertRange(0, baseBehaviors);
        }
    }
}
