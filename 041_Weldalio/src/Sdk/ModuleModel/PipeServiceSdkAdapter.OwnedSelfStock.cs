/*
 * Sends a subscriber every security as market and code strings, and ends the subscription.
 * PublishAsync runs one call at a time under the refresh gate and stops whenever IsCurrent is
 * false between steps.
 */
namespace Weldalio.Sdk.ModuleModel
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class PipeServiceSdkAdapter
    {
        private sealed partial class OwnedSelfStockSubscription : IDisposable
        {
            public void Dispose()
            {
                // Exchange returns the old flag, so a repeat or concurrent Dispose sees 1 and
                // returns without unsubscribing or disposing twice.
                if (Interlocked.Exchange(ref this.disposed, 1) != 0)
                {
                    return;
                }

                this.manager.OnSecurityChanged -= this.OnChanged;
                this.cancellation.Dispose();
            }

            private async Task PublishAsync()
            {
                var acquired = false;
                try
                {
                    // If the owner token cancels while waiting, acquired stays false.
                    await this.refresh.WaitAsync(this.owner.Token).ConfigureAwait(false);
                    acquired = true;
                    // IsCurrent is checked again after each await because it can change while the
                    // call is suspended.
                    if (!this.IsCurrent)
                    {
                        return;
                    }

                    var securities = await this.manager.GetAllSecurities().ConfigureAwait(false);
                    if (!this.IsCurrent)
                    {
                        return;
                    }

                    var data = securities.Select(x => new { market = x.Market.ToString(), code = x.Code.ToString() }).ToList();
                    if (!this.IsCurrent)
                    {
                        return;
                    }
                    await this.send(new { subscribed = true, data }).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Releasing only after a successful wait keeps the gate from gaining a slot it
                    // never handed out.
                    if (acquired)
                    {
                        this.refresh.Release();
                    }
                }
            }
        }
    }
}
