/*
 * On start, looks up the item in the scene's UnityShop inventory, shows its stored count followed
 * by Additional and keeps the count in value; if the shop or item is missing, both stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetShopNumItemsValue : MonoBehaviour {

    public Text text;
    public ShopItem item;
    public int value;
    public string Additional;
	// Use this for initialization
	void Start () {
        UnityShop shop = FindObjectOfType<UnityShop>();
        if (shop != null)
        {
            var stored = shop.MyShopInventary.FindItem(item);
            if(stored != null)
            {
                text.text = stored.Number.ToString() + Additional;
                value = stored.Number;
            }
        }
	}
}
