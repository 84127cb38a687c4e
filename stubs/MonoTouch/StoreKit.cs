// Stand-in for MonoTouch.StoreKit (the App Store): nothing is sold and every payment fails, unless a test's own call says otherwise.
using System;
using System.Collections.Generic;
using MonoTouch.Foundation;

namespace MonoTouch.StoreKit
{
	/// <summary>None is ever made: the store sells nothing.</summary>
	public class SKProduct : NSObject
	{
		SKProduct() { }
		public string ProductIdentifier { get; private set; }
		public NSDecimalNumber Price { get; private set; }
		public NSLocale PriceLocale { get; private set; }
	}

	public class SKProductsResponse : NSObject
	{
		internal SKProductsResponse(SKProduct[] products) { Products = products; }
		public SKProduct[] Products { get; private set; }
	}

	public class SKProductsRequestResponseEventArgs : EventArgs
	{
		public SKProductsRequestResponseEventArgs(SKProductsResponse response) { Response = response; }
		public SKProductsResponse Response { get; private set; }
	}

	public class SKRequestErrorEventArgs : EventArgs
	{
		public SKRequestErrorEventArgs(NSError error) { Error = error; }
		public NSError Error { get; private set; }
	}

	/// <summary>Answers (posted to the main loop) with no products: every id is invalid.</summary>
	public class SKProductsRequest : NSObject
	{
		/// <summary>
		/// The identifiers are ignored in this stub, so the answer never depends on them, unlike
		/// StoreKit, which looks each one up in the store.
		/// </summary>
		public SKProductsRequest(NSSet productIdentifiers) { }

		public event EventHandler<SKProductsRequestResponseEventArgs> ReceivedResponse;
		/// <summary>Never raised: the store always answers.</summary>
		public event EventHandler<SKRequestErrorEventArgs> RequestFailed { add { } remove { } }

		public void Start()
		{
			var response = new SKProductsResponse(new SKProduct[0]);
			PostToMain(() =>
			{
				var handler = ReceivedResponse;
				if (handler != null) handler(this, new SKProductsRequestResponseEventArgs(response));
			});
		}
	}

	public class SKPayment : NSObject
	{
		SKPayment(string id) { ProductIdentifier = id; }
		public static SKPayment PaymentWithProduct(string identifier) { return new SKPayment(identifier); }
		public string ProductIdentifier { get; private set; }
	}

	public enum SKPaymentTransactionState { Purchasing, Purchased, Failed, Restored }

	public class SKPaymentTransaction : NSObject
	{
		internal SKPaymentTransaction(SKPayment payment) { Payment = payment; }
		public SKPayment Payment { get; private set; }
		public SKPaymentTransactionState TransactionState { get; internal set; }
		public NSError Error { get; internal set; }
	}

	public abstract class SKPaymentTransactionObserver : NSObject
	{
		public abstract void UpdatedTransactions(SKPaymentQueue queue, SKPaymentTransaction[] transactions);
	}

	/// <summary>A payment goes Purchasing, then Failed ("Cannot connect to iTunes Store"), unless a test set TestApprovesPayments (then Purchased).</summary>
	public class SKPaymentQueue : NSObject
	{
		/// <summary>Payments succeed: false; only a test sets it.</summary>
		internal static bool TestApprovesPayments { get; set; }

		readonly List<SKPaymentTransactionObserver> _observers = new List<SKPaymentTransactionObserver>();

		SKPaymentQueue() { }

		public static SKPaymentQueue DefaultQueue { get; } = new SKPaymentQueue();
		public void AddTransactionObserver(SKPaymentTransactionObserver observer) { lock (_observers) _observers.Add(observer); }

		public void AddPayment(SKPayment payment)
		{
			var transaction = new SKPaymentTransaction(payment) { TransactionState = SKPaymentTransactionState.Purchasing };
			PostToMain(() =>
			{
				Update(transaction);
				if (TestApprovesPayments)
					transaction.TransactionState = SKPaymentTransactionState.Purchased;
				else
				{
					transaction.TransactionState = SKPaymentTransactionState.Failed;
					transaction.Error = new NSError("SKErrorDomain", 0, "Cannot connect to iTunes Store");
				}
				Update(transaction);
			});
		}

		/// <summary>
		/// Does nothing in this stub, unlike StoreKit, which removes the finished transaction from
		/// the queue; here no transaction is kept in the queue to remove.
		/// </summary>
		public void FinishTransaction(SKPaymentTransaction transaction) { }

		void Update(SKPaymentTransaction transaction)
		{
			SKPaymentTransactionObserver[] observers;
			lock (_observers)
				observers = _observers.ToArray();
			foreach (var observer in observers)
				observer.UpdatedTransactions(this, new[] { transaction });
		}
	}
}
