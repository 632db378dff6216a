using UnityEngine;

public class ShopElement : MonoBehaviour
{
    public ShopItem item;
    public OnHighLighted onHightLighted;
    // Use this for initialization
    void Awake()
    {
        onHightLighted = GetComponent<OnHighLighted>();

        UnityShop uiStore = GameObject.FindObjectOfType<UnityShop>();
        
        var hasOne = uiStore.MyShopInventary.HasSomeOne(item);
        if(hasOne!=null)
        {
            item = hasOne;
        }

    }
}
