/*
 * Sets up Unity IAP with seven products: the first five ids in itemIDs as consumable coin packs
 * and the rest as non-consumable characters. Once the store is ready, it caches coin prices and
 * digits-only coin titles and saves owned characters under "purchasedCharacter". The purchase
 * calls store the calling controller, so that ProcessPurchase and OnPurchaseFailed can report back
 * to it. An id's position in itemIDs decides whether it is handled as coins or as a character. The
 * isRestore flag makes processed purchases be saved to the owned list instead of reported.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class InAppPurchase : IStoreListener
{
	private IStoreController controller;
	private IExtensionProvider extensions;
	private CoinShopController coinShopController;
	private CharacterSelectController characterSelectController;
	private bool isIAPavailable = false;
	private bool isRestore = false;
	private List<string> productTitles = new List<string>();
	private List<string> costs = new List<string>();
	/// <summary>
	/// Products in itemIDs below this index are coin packs; those at or above it are characters.
	/// </summary>
	private int coinItemLength = 5;

	private string[] itemIDs = { "term1", "term3", "term5", "term8", "term13", "older", "child" };

	public InAppPurchase()
	{
		ConfigurationBuilder builder
		= ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		for(int i = 0; i < coinItemLength; ++i)
		{
			builder.AddProduct(itemIDs[i], ProductType.Consumable);
		}

		for(int i = coinItemLength; i < itemIDs.Length; ++i)
		{
			builder.AddProduct(itemIDs[i], ProductType.NonConsumable);
		}

		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
	{
		controller = _controller;
		extensions = _extensions;

		System.Text.RegularExpressions.Regex regex
		= new System.Text.RegularExpressions.Regex("[^0-9]");

		for(int i = 0; i < coinItemLength; ++i)
		{
			// Prices are read by position in products.all, so the first coinItemLength entries are
			// taken to be the coin packs.
			Product product = controller.products.all[i];

			costs.Add(product.metadata.localizedPriceString);

			// Removes every non-digit, so a title like "100 Coins" becomes "100". ProcessPurchase
			// later parses this with int.Parse to get the coin amount.
			productTitles.Add(regex.Replace(product.metadata.localizedTitle, string.Empty));
		}

		List<string> purchasedCharacter =
		SaveData.GetList<string>("purchasedCharacter", new List<string>());

		for(int i = coinItemLength; i < controller.products.all.Length; ++i)
		{
			Product product = controller.products.all[i];

			// A receipt on a non-consumable product marks it as owned. The Contains check keeps
			// the saved list free of duplicates.
			if(product.hasReceipt && !purchasedCharacter.Contains(product.definition.id))
			{
				purchasedCharacter.Add(product.definition.id);
			}
		}

		SaveData.SetList<string>("purchasedCharacter", purchasedCharacter);

		isIAPavailable = true;
	}

	public void PurchaseCoin(int index, CoinShopController c)
	{
		AnalyticsEvent.StoreItemClick(StoreType.Premium, itemIDs[index]);

		isRestore = false;
		coinShopController = c;
		// The index is used both in itemIDs and in products.all, so the two must be in the same
		// order.
		controller.InitiatePurchase(controller.products.all[index]);
	}

	public void PurchaseCharacter(string id, CharacterSelectController c)
	{
		AnalyticsEvent.StoreItemClick(StoreType.Premium, id);

		isRestore = false;
		characterSelectController = c;
		controller.InitiatePurchase(controller.products.WithID(id));
	}

	public void Restore(SettingController settingController)
	{
		// Set before the restore starts, so that ProcessPurchase calls raised by restored
		// transactions only save ids. After a successful restore the flag stays true until the
		// next purchase call clears it.
		isRestore = true;

		// Restoreの実行
		extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
				{
				//resultにtrue/falseが返ってくる
				//trueだと復元成功
				if(result)
				{
				settingController.SuccessRestore();
			}
			else
			{
				isRestore = false;
			}
		});
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Billing failed to initialize!");

		switch(error)
		{
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.Log("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.Log("No products available for purchase!");
				break;
		}

		isIAPavailable = false;
	}

	public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
	{
		Debug.Log("Purchase failed: " + item.definition.id);
		Debug.Log(r);

		// Stays -1 if the id is not in itemIDs, and such an id falls through to the character
		// controller.
		int index = -1;
		for(int i = 0; i < itemIDs.Length; ++i)
		{
			if(item.definition.id == itemIDs[i])
			{
				index = i;
			}
		}

		// Calls the controller stored by the matching Purchase call.
		if(0 <= index && index < coinItemLength)
		{
			coinShopController.FailedPurchased();
		}
		else
		{
			characterSelectController.FailedPurchased();
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Debug.Log("IAP purchasing success");
		Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
		Debug.Log("Receipt: " + e.purchasedProduct.receipt);

		int index = -1;
		for(int i = 0; i < itemIDs.Length; ++i)
		{
			if(e.purchasedProduct.definition.id == itemIDs[i])
			{
				index = i;
			}
		}

		if(isRestore)
		{
			// During a restore, every delivered product id is added to the owned list, whatever
			// its type.
			List<string> purchasedCharacter =
			SaveData.GetList<string>("purchasedCharacter", new List<string>());

			if(!purchasedCharacter.Contains(e.purchasedProduct.definition.id))
			{
				purchasedCharacter.Add(e.purchasedProduct.definition.id);
			}

			SaveData.SetList<string>("purchasedCharacter", purchasedCharacter);
		}
		else
		{
			if(0 <= index && index < coinItemLength)
			{
				if(coinShopController != null)
				{
					// Passes the coin count that was parsed from the digits-only title.
					coinShopController.SuccessPurchased(int.Parse(productTitles[index]));
				}
			}
			else
			{
				if(characterSelectController != null)
				{
					characterSelectController.SuccessPurchased(e.purchasedProduct.definition.id);
				}
			}

			AnalyticsEvent.ItemAcquired(AcquisitionType.Premium, e.purchasedProduct.receipt, 1f, itemIDs[index]);
		}
		// Complete tells Unity IAP the transaction is finished, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public List<string> GetCost()
	{
		// Returns a new list of the first five entries. GetRange throws if OnInitialized has not
		// yet filled the list.
		return costs.GetRange(0, coinItemLength);
	}

	public List<string> GetCoinNum()
	{
		return productTitles.GetRange(0, coinItemLength);
	}

	public string GetCharacterCost(string id)
	{
		return controller.products.WithID(id).metadata.localizedPriceString;
	}

	public string GetCharacterName(string id)
	{
		return controller.products.WithID(id).metadata.localizedTitle;
	}

	public bool IAPAvailable()
	{
		return isIAPavailable;
	}

	public int LengthOfShop()
	{
		return coinItemLength;
	}
}
