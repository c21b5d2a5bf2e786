// Stand-in for Stan's Assets iOS Native (StoreKit): the store answers every purchase "not paid" (Failed) unless a test sets the next answer.
using System;

namespace SA.Common.Models {
	public class Result { }
}

namespace SA.iOS.StoreKit {
	public enum InAppPurchaseState { Purchased, Restored, Failed }

	public class IOSStoreKitResult {
		public string ProductIdentifier { get; private set; }
		public InAppPurchaseState State { get; private set; }
		public string Receipt { get; private set; }
		public string TransactionIdentifier { get; private set; }

		public IOSStoreKitResult (string productIdentifier, InAppPurchaseState state, string receipt = "", string transactionIdentifier = "") {
			ProductIdentifier = productIdentifier;
			State = state;
			Receipt = receipt;
			TransactionIdentifier = transactionIdentifier;
		}
	}

	public class IOSProductTemplate {
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
	}

	public class IOSInAppPurchaseManager {
		static IOSInAppPurchaseManager instance;

		public static IOSInAppPurchaseManager Instance { get { return instance ?? (instance = new IOSInAppPurchaseManager()); } }

		/// <summary>Raised with the answer to each BuyProduct.</summary>
		public static event Action<IOSStoreKitResult> OnTransactionComplete;

		/// <summary>For tests only: the answer to the next BuyProduct (used once). Nothing in the game or the start sets it.</summary>
		public static IOSStoreKitResult NextResultForTests;

		/// <summary>No product list is ever loaded.</summary>
		public bool IsStoreLoaded { get { return false; } }
		public bool IsInAppPurchasesEnabled { get { return true; } }

		public IOSProductTemplate GetProductById (string productId) { return null; }

		public void BuyProduct (string productId) {
			var result = NextResultForTests ?? new IOSStoreKitResult(productId, InAppPurchaseState.Failed);
			NextResultForTests = null;
			if (OnTransactionComplete != null) OnTransactionComplete(result);
		}
	}

	public static class IOSNativePopUpManager {
		public static void showMessage (string title, string message) { }
	}
}
