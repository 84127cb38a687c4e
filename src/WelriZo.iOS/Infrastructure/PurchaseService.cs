/*
 * Turns StoreKit's callback-based product lookup and payment queue into tasks. GetPurchases
 * completes with store prices keyed by product id. Purchase queues a payment and returns a task.
 * UpdatedTransactions, the queue observer, completes that task when the queue reports the product
 * purchased, restored or failed. The service registers itself with the default queue when it is
 * constructed, so it only sees updates that arrive after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MonoTouch.Foundation;
using MonoTouch.StoreKit;

namespace WelriZo.iOS
{
    public class Purchase
    {
        public string Id { get; set; }
        public string Price { get; set; }
    }

    public class PurchaseService : SKPaymentTransactionObserver
    {
        /// <summary>
        /// Pending purchase tasks keyed by product id, one per product. A repeated Purchase of the
        /// same id overwrites the entry, and entries are not removed after completion.
        /// </summary>
        readonly Dictionary<string, TaskCompletionSource<bool>> _purchases = new Dictionary<string, TaskCompletionSource<bool>>();

        public PurchaseService()
        {
            SKPaymentQueue.DefaultQueue.AddTransactionObserver(this);
        }

        public Task<Dictionary<string, Purchase>> GetPurchases(string[] ids)
        {
            var source = new TaskCompletionSource<Dictionary<string, Purchase>>();
            var request = new SKProductsRequest(new NSSet(ids));
            // The price is the locale's currency symbol followed by the decimal price, so "$" and
            // 0.99 give "$0.99". Ids the store does not recognize are absent from the dictionary.
            request.ReceivedResponse += (sender, e) => source.TrySetResult(e.Response.Products.ToDictionary(p => p.ProductIdentifier, p => new Purchase
            {
                Id = p.ProductIdentifier,
                Price = p.PriceLocale.CurrencySymbol + p.Price
            }));
            // A failed request faults the task with the store's localized error text.
            request.RequestFailed += (sender, e) => source.TrySetException(new Exception(e.Error.LocalizedDescription));
            request.Start();
            return source.Task;
        }

        public Task Purchase(string id)
        {
            var source = new TaskCompletionSource<bool>();
            _purchases[id] = source;
            SKPaymentQueue.DefaultQueue.AddPayment(SKPayment.PaymentWithProduct(id));
            return source.Task;
        }

        public override void UpdatedTransactions(SKPaymentQueue queue, SKPaymentTransaction[] transactions)
        {
            foreach (var transaction in transactions)
            {
                TaskCompletionSource<bool> source;
                // Transactions for products with no task in _purchases are skipped and not
                // finished here.
                if (!_purchases.TryGetValue(transaction.Payment.ProductIdentifier, out source))
                    continue;

                // Other states, such as Purchasing, leave the task pending until a later update.
                switch (transaction.TransactionState)
                {
                    case SKPaymentTransactionState.Purchased:
                    case SKPaymentTransactionState.Restored:
                        // A restored purchase counts as success. The transaction is finished once
                        // its task has been completed.
                        source.TrySetResult(true);
                        queue.FinishTransaction(transaction);
                        break;
                    case SKPaymentTransactionState.Failed:
                        source.TrySetException(new Exception(transaction.Error == null ? "Purchase failed." : transaction.Error.LocalizedDescription));
                        queue.FinishTransaction(transaction);
                        break;
                }
            }
        }
    }
}
