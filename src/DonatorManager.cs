/*
 * Handles the donator unlock on the game's store screen, through Unity IAP when the store
 * initialises and through rewarded ads when it does not. Start registers one non-consumable
 * product and starts UnityPurchasing. Its callbacks store the controller, bring the saved donator
 * flag in line with the store receipt and relabel the button. ProcessPurchase and RewardADPlay
 * both set and save the donator flag, unlock every Donator-rarity cosmetic by unlock id, refresh
 * the studio and grant the player's double life; RewardADPlay also adds 500 coins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class DonatorManager : MonoBehaviour, IStoreListener
{
	private static string productID = "com.norratro.platformer.donator";
	/// <summary>
	/// Static, so the store connection outlives this component. IsInitialized treats both fields
	/// being set as a ready store, and BuyDonator takes the ad path until then.
	/// </summary>
	private static IStoreController storeController;
	private static IExtensionProvider storeExtensionProvider;

	public Button donateButton;

	public Text errorDisplay;

	public static bool firstReviveUsed;

	/// <summary>
	/// Awake sets this only for the first instance; later instances leave it pointing at the first.
	/// </summary>
	public static DonatorManager instance;

	private void Start()
	{
        Debug.Log("组件DonatorManager--------Start()");
		this.DisplayError(string.Empty);
		this.donateButton.interactable = true;

        // A stored SetUnlockNum of -1 disables the button that was enabled just above.
        if (PlayerPrefs.GetInt("SetUnlockNum") == -1)
        {
            this.donateButton.interactable = false;
        }
        if (SaveManager.IsDonator())
		{
			this.DisplayError(string.Empty);
			// Speedrun saves never get the donator double life, and they also skip store
			// initialisation below.
			if (!SaveManager.speedrunSave)
			{
				PlayerController.doubleLife = true;
				PlayerController.instance.DisplayDoubleLife();
			}
		}
		// The static controller survives this component, so initialisation only runs while it is
		// still unset.
		if (!this.IsInitialized() && !SaveManager.speedrunSave)
		{
			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(), new IPurchasingModule[0]);
			configurationBuilder.AddProduct(DonatorManager.productID, ProductType.NonConsumable);
			UnityPurchasing.Initialize(this, configurationBuilder);
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public void BuyDonator()
	{
		if (!this.IsInitialized())
		{
            Debug.Log("组件DonatorManager--------BuyDonator(激励视频商店)");
            // With no store, a positive remaining ad count shows how many ads are left and plays
            // one with rewardNum 7; a count of zero or less does nothing.
            if (AdsManager.instance.SetUnlockNum > 0)
            {
                this.DisplayError("你还需要观看" + PlayerPrefs.GetInt("SetUnlockNum") + "次广告");
                AdsManager.instance.rewardNum = 7;
                AdsManager.instance.rewardvideoAD.ShowChannelAds();
            }
			return;
		}
		Product product = storeController.products.WithID(DonatorManager.productID);
        Debug.Log("组件DonatorManager--------BuyDonator(productID)=" + DonatorManager.productID);
        // If the product is missing or not available, the message is only cleared and no purchase
        // starts.
        if (product != null && product.availableToPurchase)
		{
			storeController.InitiatePurchase(product);
			return;
		}
        Debug.Log("组件DonatorManager--------BuyDonator(IsInitialized111)");
        this.DisplayError(string.Empty);
	}

	public virtual void OnInitializeFailed(InitializationFailureReason reason)
	{
        Debug.Log("组件DonatorManager--------BuyDonator(OnInitializeFailed)");
		this.DisplayError("IAP initialize failed : " + reason.ToString());
	}

	public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
        Debug.Log("组件DonatorManager--------ProcessPurchase()");
		// The flag is written to disk before Complete is returned, so the unlock is stored before
		// the store treats the transaction as finished.
		SaveManager.SetDonator(true);
		SaveManager.SaveFileToDisk();
		this.donateButton.interactable = false;
		this.DisplayError(string.Empty);
		for (int i = 0; i < CosmeticsManager.cosmeticList.Count; i++)
		{
			if (CosmeticsManager.cosmeticList[i].rarity == Cosmetic.Rarity.Donator)
			{
				// unlockCosmetics is indexed by unlock id, while UnlockItem gets the list position
				// i. IsDonator was just set true, so this stores true.
				SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[i].unlockId] = SaveManager.IsDonator();
				GameObject.Find("Studio").GetComponent<StudioManager>().UnlockItem(i);
			}
		}
		PlayerController.doubleLife = true;
		PlayerController.instance.DisplayDoubleLife();
		return PurchaseProcessingResult.Complete;
	}

	public virtual void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
	{
        Debug.Log("组件DonatorManager--------BuyDonator(OnPurchaseFailed)");
		this.DisplayError(string.Empty);
	}

	public virtual void OnInitialized(IStoreController controller, IExtensionProvider extension)
	{
		DonatorManager.storeController = controller;
		DonatorManager.storeExtensionProvider = extension;
		// Brings the save in line with the store: a saved donator flag without a receipt is
		// cleared, and a receipt without the flag sets it. Either change is written to disk.
		if (SaveManager.IsDonator() && !this.CheckDonatorBought())
		{
            Debug.Log("组件DonatorManager--------BuyDonator(IsDonator1)");
			this.DisplayError(string.Empty);
			SaveManager.SetDonator(false);
			SaveManager.SaveFileToDisk();
		}
		if (!SaveManager.IsDonator() && this.CheckDonatorBought())
		{
            Debug.Log("组件DonatorManager--------BuyDonator(IsDonator2)");
            SaveManager.SetDonator(true);
			SaveManager.SaveFileToDisk();
		}
		this.donateButton.transform.GetChild(0).GetComponent<Text>().text = "观看广告";
        Debug.Log("组件DonatorManager--------OnInitialized()=" + this.donateButton.transform.GetChild(0).GetComponent<Text>().text);
        if (!SaveManager.IsDonator())
		{
            Debug.Log("组件DonatorManager--------BuyDonator(IsDonator3)");
            this.donateButton.interactable = true;
		}
	}

	private bool CheckDonatorBought()
	{
		// Only the first registered product is checked; with just the donator product added in
		// Start, that is its receipt.
		return storeController.products.all.Length != 0 && storeController.products.all[0].hasReceipt;
	}

	private bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public void DisplayError(String txt)
	{
		this.errorDisplay.text = txt;
        Debug.Log("组件DonatorManager--------DisplayError()=" + this.errorDisplay.text);
	}

	public void RewardADPlay()
	{
        Debug.Log("组件DonatorManager--------RewardADPlay()");
		SaveManager.SetDonator(true);
		SaveManager.SaveFileToDisk();
		this.donateButton.interactable = false;
		this.DisplayError(string.Empty);
		for (int i = 0; i < CosmeticsManager.cosmeticList.Count; i++)
		{
			if (CosmeticsManager.cosmeticList[i].rarity == Cosmetic.Rarity.Donator)
			{
				SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[i].unlockId] = SaveManager.IsDonator();
				GameObject.Find("Studio").GetComponent<StudioManager>().UnlockItem(i);
			}
		}
		PlayerController.doubleLife = true;
		PlayerController.instance.DisplayDoubleLife();
		// This path alone adds 500 coins and rewrites the coin counter, so 120 coins become
		// "x620".
		SaveManager.GetCurrentSave().coins += 500;
		GameManager.instance.transform.Find("Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + SaveManager.GetCurrentSave().coins;
	}
}
