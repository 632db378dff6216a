/*
 * Sells coin packs through in-app purchases and credits the bought coins to the player's
 * inventory. OnPressBuy points the purchaser's success and failure callbacks at this window and
 * then starts the purchase. Whichever callback runs clears both, so this window stops receiving
 * results. On success, the coin count is read from the text label for that pack, added to
 * VirtualMoney, saved and logged with the localized price.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Purchasing;

public class BuyCoins : SystemWindow {

	public Purchaser purchaser;
	public Text NCoinsAds;
	public Text NCoins1;
	public Text NCoins2;
	public Text NCoins3;
	public UserInventory inventory;
	protected override void Start ()
	{
		base.Start ();
		inventory = FindObjectOfType<UserInventory> ();
		purchaser = FindObjectOfType<Purchaser> ();
	}
	
    /// <summary>
    /// The product id is "elmetra" plus the pack value; the window closes whether or not the
    /// purchase can start.
    /// </summary>
    public void OnPressBuy(int value)
    {
		if (inventory != null && purchaser != null) {

			string subMarket = "elmetra" + value.ToString ();
			purchaser.OnPurchase = OnPurchaseOk;
			purchaser.OnPurchaFail = OnPurchaseFail;
			purchaser.BuyItem (subMarket);
		}

        animator.SetBool("Enter", false);
    }

	public void OnPurchaseFail()
	{

		purchaser.OnPurchase = null;
		purchaser.OnPurchaFail = null;
	}

	public void OnPurchaseOk(string productId, object userObj)
	{
		purchaser.OnPurchase = null;
		purchaser.OnPurchaFail = null;
		// The amount comes from the label of the matching pack, so NCoins2 showing "250" adds 250.
		// An unmatched id adds 0 but still saves and logs.
		float number = 0.0f;
		if (productId == Purchaser.elmetra15)
			number = int.Parse(NCoins1.text);
		else if (productId == Purchaser.elmetra25)
			number = int.Parse(NCoins2.text);
		else if (productId == Purchaser.elmetra50)
			number = int.Parse(NCoins3.text);
		
		inventory.InventoryData.VirtualMoney += number;
		inventory.Save();

		Singletons.LogEvent ("Market", "Bought Consumable: Real Coins", "Price:"+purchaser.GetProduct(productId).metadata.localizedPriceString, 1);

	}
    public void OnShowRewardedVideo()
    {

        UnityAdsTest.ShowRewardedAds();
        animator.SetBool("Enter", false);
    }

    public void OnPressClose()
    {
        animator.SetBool("Enter", false);
    }

}
