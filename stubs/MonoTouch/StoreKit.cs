// Stand-in for MonoTouch.StoreKit (the App Store): nothing is sold and every payment fails, unless a test's own call says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.Foundation;

namespace MonoTouch.StoreKit
{
	public class SKProduct : NSObject
	{
		internal SKProduct(string id, decimal price)
		{
			ProductIdentifier = id;
			Price = new NSDecimalNumber(price);
		}
		public string ProductIdentifier { get; private set; }
		public NSDecimalNumber Price { get; private set; }
		public NSLocale PriceLocale { get; } = new NSLocale();
	}

	public class SKProductsResponse : NSObject
	{
		internal SKProductsResponse(SKProduct[] products, string[] invalid) { Products = products; InvalidProducts = invalid; }
		public SKProduct[] Products { get; private set; }
		public string[] InvalidProducts { get; private set; }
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

	/// <summary>Answers (posted to the main loop) with no products: every id is invalid, unless a test put it in TestProducts.</summary>
	public class SKProductsRequest : NSObject
	{
		/// <summary>Products on sale, by id, with their price: empty; only a test fills it.</summary>
		internal static readonly Dictionary<string, decimal> TestProducts = new Dictionary<string, decimal>();

		readonly string[] _ids;

		public SKProductsRequest(NSSet productIdentifiers)
		{
			_ids = productIdentifiers == null ? new string[0] : productIdentifiers.Items.Select(i => i.ToString()).ToArray();
		}

		public event EventHandler<SKProductsRequestResponseEventArgs> ReceivedResponse;
		/// <summary>Never raised: the store always answers.</summary>
		public event EventHandler<SKRequestErrorEventArgs> RequestFailed { add { } remove { } }

		public void Start()
		{
			SKProduct[] products;
			lock (TestProducts)
				products = _ids.Where(TestProducts.ContainsKey).Select(id => new SKProduct(id, TestProducts[id])).ToArray();
			var response = new SKProductsResponse(products, _ids.Except(products.Select(p => p.ProductIdentifier)).ToArray());
			PostToMain(() =>
			{
				var handler = ReceivedResponse;
				if (handler != null) handler(this, new SKProductsRequestResponseEventArgs(response));
			});
		}

		public void Cancel() { ReceivedResponse = null; }
	}

	public class SKPayment : NSObject
	{
		SKPayment(string id) { ProductIdentifier = id; }
		public static SKPayment PaymentWithProduct(SKProduct product) { return new SKPayment(product.ProductIdentifier); }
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
		public void RemoveTransactionObserver(SKPaymentTransactionObserver observer) { lock (_observers) _observers.Remove(observer); }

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
