/*
 * On start, shows the item's Prize from the scene's UnityShop inventory followed by " x", leaving
 * the text alone if the shop or item is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetShopValue : MonoBehaviour {

    public Text text;
    public ShopItem item;
	// Use this for initialization
	void Start () {
        UnityShop shop = FindObjectOfType<UnityShop>();
        if(shop != null)
        {
            var stored = shop.MyShopInventary.FindItem(item);
            if(stored != null)
            {
                text.text = stored.Prize.ToString()+" x";
            }
        }
	}
	
}
