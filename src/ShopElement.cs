/*
 * On Awake, replaces the inspector-assigned item with the matching entry from the scene's
 * UnityShop inventory when one is found, and caches the OnHighLighted component.
 */
using UnityEngine;

public class ShopElement : MonoBehaviour
{
    public ShopItem item;
    public OnHighLighted onHightLighted;
    // Use this for initialization
    void Awake()
    {
        onHightLighted = GetComponent<OnHighLighted>();

        UnityShop shop = GameObject.FindObjectOfType<UnityShop>();
        
        var stored = shop.MyShopInventary.FindItem(item);
        if(stored!=null)
        {
            item = stored;
        }

    }
}
