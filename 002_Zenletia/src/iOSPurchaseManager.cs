/*
 * Handles iOS in-app purchases one product at a time. BuyProduct records the product, sets isBusy
 * and asks the store plugin to buy; the transaction-complete handler, subscribed only while the
 * component is enabled, clears isBusy. A purchased or restored transaction has its receipt saved,
 * and it is sent through CoinManager when the product code, receipt and transaction id are all
 * present. Any other outcome shows a native failure popup and reports the failure to CoinManager.
 */
using SA.iOS.StoreKit;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Logger = Zentazo.Logger;

public class iOSPurchaseManager : SingletonGameobject<iOSPurchaseManager>
{
	private bool isBusy = false;
	private Zenletia.Model.Product productProcessing;
	
	#region Basic Funcition

	void OnEnable()
	{
		IOSInAppPurchaseManager.OnTransactionComplete += onTransactionComplete;
	}

	void OnDisable()
	{
		IOSInAppPurchaseManager.OnTransactionComplete -= onTransactionComplete;
	}

	#endregion

	public void LoadStore()
	{
	}

	public void BuyProduct(Zenletia.Model.Product product)
	{
		// Ignored while a purchase is pending, for a null product, or when there is no coin
		// manager.
		if (product == null || isBusy || CoinManager.instance == null)
			return;

		productProcessing = product;
		isBusy = true;
		IOSInAppPurchaseManager.Instance.BuyProduct(product.iapProductId);
	}
	
	private void onTransactionComplete(IOSStoreKitResult e)
	{
		isBusy = false;

		var nt = e;
		if (nt != null)
		{
			// Restored transactions are handled the same as new purchases. Price and currency come
			// from the store's product template and are empty when the id is unknown there.
			if (nt.State == InAppPurchaseState.Purchased || nt.State == InAppPurchaseState.Restored)
			{
				var template = IOSInAppPurchaseManager.Instance.GetProductById(nt.ProductIdentifier);

				string productId = nt.ProductIdentifier;
				string localizedPrice = (template != null) ? template.LocalizedPrice : string.Empty;
				string currencyCode = (template != null) ? template.CurrencyCode : string.Empty;

				// The product code comes from the last product passed to BuyProduct, not from the
				// transaction itself.
				string productCode = null;
				if (productProcessing != null)
					productCode = productProcessing.productId;

				if (CoinManager.instance != null && !string.IsNullOrEmpty(productCode))
				{
					CoinManager.instance.SavePurchaseReceipt(productCode, nt.TransactionIdentifier, nt.Receipt, localizedPrice, currencyCode);
				}

				if (CoinManager.instance != null && !string.IsNullOrEmpty(productCode) && !string.IsNullOrEmpty(nt.Receipt) && !string.IsNullOrEmpty(nt.TransactionIdentifier))
				{
					CoinManager.instance.SendPurchaseReceipt(productCode, nt.TransactionIdentifier, nt.Receipt, localizedPrice, currencyCode);
				}
				else
				{
					IOSNativePopUpManager.showMessage("결제실패", "결제가 취소되었습니다!.");
					CoinManager.instance.OnFailPurchase();
				}
			}
			else
			{
				IOSNativePopUpManager.showMessage("결제실패", "결제가 취소되었습니다.");
				CoinManager.instance.OnFailPurchase();
			}
		}
		else
		{
			IOSNativePopUpManager.showMessage("결제실패", "결제가 취소되었습니다..");
			CoinManager.instance.OnFailPurchase();
		}
	}

	private void onStoreKitInitialized(SA.Common.Models.Result r)
	{
		AlwaysOnMonoBehaviour<SharedData>.instance.inappProductIds = null;

		Logger.LogError("@@@@@@@@@@@@@@@@@@@@@@@      onStoreKitInitialized");
		if (IOSInAppPurchaseManager.Instance.IsStoreLoaded && IOSInAppPurchaseManager.Instance.IsInAppPurchasesEnabled)
		{
		}
	}
}
